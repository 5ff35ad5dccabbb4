using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlTypes;
using System.Threading;
using System.IO.Ports;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs on a serial-port worker thread, not the UI thread. Each recognised three-byte frame
        /// either warns the user or sets Global.isCancel to stop the current job.
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            System.Threading.Thread.Sleep(100);//延时100ms，保证通信稳定

            try
            {
                // Fixed at three bytes, so the length check below always passes even when Read
                // returns fewer bytes or the port is closed and unmatched bytes stay zero.
                byte[] receivedData = new byte[3];

                if (serialPort.IsOpen)
                    serialPort.Read(receivedData, 0, receivedData.Length);

                if (receivedData.Length == 3)
                {       //如果是正确地通讯的话，一帧通讯指令返回的结果应该是三个字节
                    if (receivedData[0] == 0x1a && receivedData[1] == 0x03 && receivedData[2] == 0xa9)
                        MessageBox.Show("高温异常");
                    if (receivedData[0] == 0x1a && receivedData[1] == 0x05 && receivedData[2] == 0x99)
                    {
                        Global.isCancel = true;
                        MessageBox.Show("纸仓盖已打开，请关闭纸仓盖后使用");
                    }
                    // This frame cancels the job without telling the user.
                    if (receivedData[0] == 0x1a && receivedData[1] == 0x0b && receivedData[2] == 0xb8)
                    {
                        Global.isCancel = true;
                    }

                }
                else
                    return;

            }
            catch (Exception)
            {
            }
        }
    }
}
