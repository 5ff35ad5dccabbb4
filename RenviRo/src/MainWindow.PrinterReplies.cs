/*
 * Handles serial-port replies by pausing, then reading three-byte frames in a loop and matching
 * each against three fixed patterns, which show a warning, set Global.isCancel, or both. Reading
 * stops on a closed port or short read, and exceptions are swallowed.
 */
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
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            System.Threading.Thread.Sleep(100);//延时100ms，保证通信稳定

            try
            {
                // Each three-byte frame is read whole, and frames are handled while bytes remain
                // buffered.
                byte[] receivedData = new byte[3];
                int count;

                do
                {
                    // Resetting count each pass makes the inner loop refill the buffer from offset
                    // 0; a closed port leaves count at 0, so the handler returns.
                    count = 0;
                    if (serialPort.IsOpen)
                        while (count < receivedData.Length)
                            count += serialPort.Read(receivedData, count, receivedData.Length - count);

                    if (count == 3)
                    {       //如果是正确地通讯的话，一帧通讯指令返回的结果应该是三个字节
                        if (receivedData[0] == 0x1a && receivedData[1] == 0x03 && receivedData[2] == 0xa9)
                            MessageBox.Show("高温异常");
                        if (receivedData[0] == 0x1a && receivedData[1] == 0x05 && receivedData[2] == 0x99)
                        {
                            // The flag is set before MessageBox.Show, which blocks this handler
                            // until the message is dismissed.
                            Global.isCancel = true;
                            MessageBox.Show("纸仓盖已打开，请关闭纸仓盖后使用");
                        }
                        if (receivedData[0] == 0x1a && receivedData[1] == 0x0b && receivedData[2] == 0xb8)
                        {
                            Global.isCancel = true;
                        }

                    }
                    else
                        return;
                } while (serialPort.IsOpen && serialPort.BytesToRead > 0);

            }
            catch (Exception)
            {
            }
        }
    }
}
