/*
 * Sends three-byte commands to a device over serial ports set to 115200 baud, 8 data bits, no
 * parity and one stop bit. Each public method builds a new SerialPort in the shared serialPort
 * field, opens it and writes a command. It then polls BytesToRead with 1 ms sleeps up to a limit,
 * waits 50 ms more, reads what has arrived and decodes it with Encoding.Default before closing the
 * port. GetProductNumBySerialPort and CheckSerialPort try every port; GetPrinterMac and GetVersion
 * use one named port. A separate event-driven path stores its reply in fields.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows;

namespace RenviRo.Tools
{
    /// <summary>
    /// 串口通信
    /// 获取到生产编号
    /// 获取到mac地址
    /// </summary>
    public class SerialPortHelper
    {
        // 定义私有成员接收数据文本
        private string strPortDataReceived = "";
        // 定义私有成员串口名
        private string serialPortName = "";
        /// <summary>
        /// Set to true by serialPort_DataReceived as soon as a reply event fires.
        /// </summary>
        private bool isGet = false;
        /// <summary>
        /// Holds the port the latest call created. Each method replaces it, and
        /// serialPort_DataReceived reads whatever it holds when the event runs.
        /// </summary>
        private SerialPort serialPort;

        /// <summary>
        /// 获取生产编号P5、P0
        /// </summary>
        public List<string> GetProductNumBySerialPort()
        {
            //### 获取可用的串行端口
            List<string> result = new List<string>();
            // With no ports the list comes back empty. Ports are tried from the last name to the
            // first, so results appear in that reverse order.
            string[] serialPortNameList = SerialPort.GetPortNames();
            if (serialPortNameList.Length != 0)
            {
                //遍历串行端口
                for (int i = serialPortNameList.Length - 1; i >= 0; i--)
                {
                    // 获取名字
                    string portName = serialPortNameList[i];
                    // The 500 ms WriteTimeout makes a stalled write throw TimeoutException, which
                    // the catch below records.
                    serialPort = new System.IO.Ports.SerialPort(portName, 115200, Parity.None, 8, StopBits.One);

                    serialPort.ReceivedBytesThreshold = 1;
                    // 启用请求发送(Request to Send (RTS))
                    serialPort.RtsEnable = true;
                    serialPort.WriteTimeout = 500;
                    serialPort.ReadTimeout = 500;
                    try
                    {
                        // A port that cannot be opened, for example one already in use, leaves
                        // IsOpen false and is skipped.
                        serialPort.Open();
                    }
                    catch
                    {
                        //打开失败
                    }

                    //波特率115200 //数据位8 //停止位1 //奇偶校验None
                    if (serialPort.IsOpen)
                    {
                        //发送数据： 不带校验：1F 11 09（3字节）
                        byte[] order = new byte[3];
                        order[0] = 0x1F;
                        order[1] = 0x11;
                        order[2] = 0x09;

                        try
                        {
                            serialPort.Write(order, 0, order.Length);
                        }
                        catch (Exception ex)
                        {
                            string errorMsg = ExceptionClass.GetExceptionMsg(ex, "串口读写超时\r\n");
                            ExceptionClass.WriteException(errorMsg);
                        }

                        //等待打印机回复序列号+0A,P5（1F+17+09+2字符+0A）
                        int isi = 0;
                        // Polls for the first byte, giving up after 1000 one-millisecond sleeps.
                        // Thread.Sleep(1) often lasts longer on Windows, so the real wait can
                        // exceed one second. If nothing arrived, the read below gets a zero-length
                        // buffer.
                        while (serialPort.BytesToRead == 0)
                        {
                            isi = isi + 1;
                            Thread.Sleep(1);

                            if (isi >= 1000)
                            {
                                break;
                            }
                        }
                        // Gives the rest of the reply time to arrive after its first byte, since
                        // only what is buffered at that moment is read.
                        Thread.Sleep(50);
                        isi = 0;


                        byte[] readBuffer = new byte[serialPort.BytesToRead];

                        serialPort.Read(readBuffer, 0, readBuffer.Length);
                        string str = System.Text.Encoding.Default.GetString(readBuffer);
                        Console.WriteLine(str);
                        // Only replies of at least 17 characters count, and four characters from
                        // index 2 are kept. Example: a reply starting "xx1234" adds "1234".
                        if (str.Length >= 17)
                        {
                            result.Add(str.Substring(2, 4));
                        }
                        serialPort.Close();
                    }
                    else
                    {
                        //打开失败
                    }
                }
            }
            else
            {
                //没有可用的串行端口
            }
            return result;
        }
        //P0用的
        public string[] CheckSerialPort(string productNum)
        {
            // Stays two empty strings when no port's reply contains productNum.
            string[] result = new string[2] { "", "" };
            //### 获取可用的串行端口
            string[] serialPortNameList = SerialPort.GetPortNames();
            if (serialPortNameList.Length != 0)
            {
                int i2 = 0;
                // Sets the poll limit from the OS version: 10.0, or 6.2 and above, gives 300, and
                // 6.1 gives 1000. Any other version leaves 0, so the wait loop sleeps once and
                // stops because 1 >= 0.
                if ((Environment.OSVersion.Version.Major == 10 && Environment.OSVersion.Version.Minor == 0) || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2))
                {
                    i2 = 300;
                }
                else if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
                {
                    i2 = 1000;
                }

                //遍历串行端口
                for (int i = serialPortNameList.Length - 1; i >= 0; i--)
                {
                    // 获取名字
                    string portName = serialPortNameList[i];
                    serialPort = new System.IO.Ports.SerialPort(portName, 115200, Parity.None, 8, StopBits.One);

                    serialPort.ReceivedBytesThreshold = 1;
                    // 启用请求发送(Request to Send (RTS))
                    serialPort.RtsEnable = true;
                    serialPort.WriteTimeout = 500;
                    serialPort.ReadTimeout = 500;
                    try
                    {
                        serialPort.Open();
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine("打开失败！" + error);
                    }
                    //波特率115200 //数据位8 //停止位1 //奇偶校验None
                    if (serialPort.IsOpen)
                    {
                        //发送数据： 不带校验：1F 11 09（3字节）
                        byte[] order = new byte[3];
                        order[0] = 0x1F;
                        order[1] = 0x11;
                        order[2] = 0x09;

                        try
                        {
                            serialPort.Write(order, 0, order.Length);
                        }
                        catch (Exception ex)
                        {
                            string errorMsg = ExceptionClass.GetExceptionMsg(ex, "串口读写超时\r\n");
                            ExceptionClass.WriteException(errorMsg);
                        }

                        //等待打印机回复序列号+0A,P5（1F+17+09+2字符+0A）
                        int isi = 0;
                        while (serialPort.BytesToRead == 0)
                        {
                            isi = isi + 1;
                            Thread.Sleep(1);

                            if (isi >= i2)
                            {
                                break;
                            }
                        }
                        Thread.Sleep(50);
                        isi = 0;


                        byte[] readBuffer = new byte[serialPort.BytesToRead];

                        serialPort.Read(readBuffer, 0, readBuffer.Length);
                        string str = System.Text.Encoding.Default.GetString(readBuffer);
                        Console.WriteLine(str);
                        // The first port whose reply contains productNum wins: its full reply and
                        // port name are returned and later ports are not tried. An empty
                        // productNum matches any opened port, even one that sent nothing.
                        if (str.Contains(productNum))
                        {
                            result[0] = str;
                            result[1] = serialPort.PortName;
                            serialPort.Close();
                            break;
                        }
                        serialPort.Close();
                    }
                    else
                    {
                        //打开失败
                    }
                }
            }
            else
            {
                //没有可用的串行端口
            }
            return result;
        }

        /// <summary>
        /// 获取productNum用
        /// </summary>
        /// <param name="portName"></param>
        /// <returns></returns>
        private bool GetCheckPortState(string portName)
        {

            // Sends the same command with DataReceived attached and returns at once: true if the
            // port opened, false otherwise. The port is left open for serialPort_DataReceived to
            // read the reply. No timeouts are set here, so Write uses SerialPort's default of no
            // timeout.
            serialPort = new System.IO.Ports.SerialPort(portName, 115200, Parity.None, 8, StopBits.One);

            serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
            serialPort.ReceivedBytesThreshold = 1;
            // 启用请求发送(Request to Send (RTS))
            serialPort.RtsEnable = true;
            try
            {
                serialPort.Open();
            }
            catch (Exception)
            {
            }
            //波特率115200 //数据位8 //停止位1 //奇偶校验None
            if (serialPort.IsOpen)
            {
                //发送数据： 不带校验：1F 11 09（3字节）
                byte[] order = new byte[3];
                order[0] = 0x1F;
                order[1] = 0x11;
                order[2] = 0x09;
                serialPort.Write(order, 0, order.Length);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// SerialPort raises DataReceived on a separate thread, so this runs apart from the caller.
        /// It waits 50 ms, reads up to 200 bytes and decodes the whole buffer, so unfilled bytes
        /// become '\0' characters at the end of strPortDataReceived. Any exception is ignored and
        /// leaves the earlier values.
        /// </summary>
        private void serialPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {
                isGet = true;

                Thread.Sleep(50);
                //定义容器
                byte[] readBuffer = new byte[200];
                //接收串口数据
                serialPort.Read(readBuffer, 0, readBuffer.Length);
                //解码方式。将Byte[]数组转换为字符串
                string str = System.Text.Encoding.Default.GetString(readBuffer);
                strPortDataReceived = str.ToString();
                serialPortName = serialPort.PortName;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取mac地址
        /// </summary>
        /// <param name="comNumber">串口号</param>
        /// <returns></returns>
        public string GetPrinterMac(string comNumber)
        {
            // Asks one named port with a command differing only in its last byte. It returns the
            // raw decoded reply, or an empty string when the port cannot be opened or nothing
            // arrives in time. The poll limit follows the OS version rule in CheckSerialPort.
            string response = "";
            serialPort = new System.IO.Ports.SerialPort(comNumber, 115200, Parity.None, 8, StopBits.One);

            serialPort.ReceivedBytesThreshold = 1;
            // 启用请求发送(Request to Send (RTS))
            serialPort.RtsEnable = true;
            serialPort.WriteTimeout = 500;
            serialPort.ReadTimeout = 500;
            try
            {
                serialPort.Open();
            }
            catch
            {
                //打开失败
            }

            //波特率115200 //数据位8 //停止位1 //奇偶校验None
            if (serialPort.IsOpen)
            {
                //发送数据：
                byte[] order = new byte[3];
                order[0] = 0x1F;
                order[1] = 0x11;
                order[2] = 0x20;

                try
                {
                    serialPort.Write(order, 0, order.Length);
                }
                catch (Exception ex)
                {
                    string errorMsg = ExceptionClass.GetExceptionMsg(ex, "串口读写超时\r\n");
                    ExceptionClass.WriteException(errorMsg);
                }


                int waitTime = 0;
                if ((Environment.OSVersion.Version.Major == 10 && Environment.OSVersion.Version.Minor == 0) || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2))
                {
                    waitTime = 300;
                }
                else if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
                {
                    waitTime = 1000;
                }

                //等待打印机回复
                int isi = 0;
                while (serialPort.BytesToRead == 0)
                {
                    isi = isi + 1;
                    Thread.Sleep(1);
                    if (isi >= waitTime)
                    {
                        break;
                    }
                }
                Thread.Sleep(50);
                isi = 0;

                //定义容器接收串口数据
                byte[] readBuffer = new byte[serialPort.BytesToRead];
                serialPort.Read(readBuffer, 0, readBuffer.Length);
                //解码方式。将Byte[]数组转换为字符串
                string str = System.Text.Encoding.Default.GetString(readBuffer);
                response = str;
                serialPort.Close();
            }
            return response;
        }


        /// <summary>
        /// 获取Version
        /// </summary>
        /// <param name="portName">串口号</param>
        /// <returns></returns>
        public string GetVersion(string portName)
        {
            // Uses a fixed limit of 1000 polls. The result stays empty unless the reply is exactly
            // five bytes starting with 0x1A and 0x07.
            string response = "";
            serialPort = new System.IO.Ports.SerialPort(portName, 115200, Parity.None, 8, StopBits.One);

            serialPort.ReceivedBytesThreshold = 1;
            // 启用请求发送(Request to Send (RTS))
            serialPort.RtsEnable = true;
            serialPort.WriteTimeout = 500;
            serialPort.ReadTimeout = 500;
            try
            {
                serialPort.Open();
            }
            catch (Exception error)
            {
                Console.WriteLine("打开失败！" + error);
            }

            //波特率115200 //数据位8 //停止位1 //奇偶校验None
            if (serialPort.IsOpen)
            {
                //发送数据： 不带校验：1F 11 07（3字节）
                byte[] order = new byte[3];
                order[0] = 0x1F;
                order[1] = 0x11;
                order[2] = 0x07;

                try
                {
                    serialPort.Write(order, 0, order.Length);
                }
                catch (Exception ex)
                {
                    string errorMsg = ExceptionClass.GetExceptionMsg(ex, "串口读写超时\r\n");
                    ExceptionClass.WriteException(errorMsg);
                }

                //等待打印机回复
                int isi = 0;
                while (serialPort.BytesToRead == 0)
                {
                    isi = isi + 1;
                    Thread.Sleep(1);

                    if (isi >= 1000)
                    {
                        break;
                    }
                }
                Thread.Sleep(50);
                isi = 0;


                byte[] readBuffer = new byte[serialPort.BytesToRead];

                serialPort.Read(readBuffer, 0, readBuffer.Length);
                string str = System.Text.Encoding.Default.GetString(readBuffer);
                Console.WriteLine(str);
                if (readBuffer.Length == 5)
                {
                    if (readBuffer[0] == 0x1A && readBuffer[1] == 0x07)
                    {
                        // The last three bytes are written in decimal, each followed by a dot, and
                        // the trailing dot is removed. Example: bytes 1A 07 02 0A 05 give
                        // "2.10.5." and then "2.10.5".
                        for (int i = 2; i < readBuffer.Length; i++)
                        {
                            response = response + Convert.ToString(readBuffer[i], 10) + ".";
                        }
                        if (response.Length > 0)
                        {
                            response = response.Remove(response.Length - 1, 1);
                        }
                    }
                }
                serialPort.Close();
            }
            else
            {
                //打开失败
            }
            return response;
        }
    }
}
