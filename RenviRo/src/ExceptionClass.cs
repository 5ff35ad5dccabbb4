/*
 * Formats an exception into a timestamped text block and appends text to a daily log file under
 * the program's Log folder; callers build the message with GetExceptionMsg and pass it to
 * WriteException.
 */
using System;
using System.IO;
using System.Text;

namespace RenviRo
{
    /// <summary>
    /// 异常信息与日志
    /// </summary>
    public static class ExceptionClass
    {
        /// <summary>
        /// 日志文件：程序目录下 Log\yyyyMMdd.log
        /// </summary>
        private static string LogPath
        {
            // Recomputed on every read, so a write after midnight goes to the next day's file.
            get { return AppDomain.CurrentDomain.BaseDirectory + "Log\\" + DateTime.Now.ToString("yyyyMMdd") + ".log"; }
        }

        /// <summary>
        /// 生成异常信息文本
        /// </summary>
        /// <param name="ex">异常</param>
        /// <param name="backStr">标题</param>
        public static string GetExceptionMsg(Exception ex, string backStr)
        {
            // backStr starts the text as given; a title without its own line break runs straight
            // into the time line.
            StringBuilder sb = new StringBuilder(backStr);
            sb.AppendLine("【出现时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("【异常类型】：" + ex.GetType().Name);
            sb.AppendLine("【异常信息】：" + ex.Message);
            sb.AppendLine("【堆栈调用】：" + ex.StackTrace);
            return sb.ToString();
        }

        /// <summary>
        /// 追加写入日志文件
        /// </summary>
        public static void WriteException(string msg)
        {
            string path = LogPath;
            // Creates the Log folder on first use; an existing folder is left as it is.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, msg + Environment.NewLine, Encoding.UTF8);
        }
    }
}
