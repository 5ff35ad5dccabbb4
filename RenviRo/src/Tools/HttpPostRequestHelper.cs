/*
 * Sends HTTP requests and reads their responses as UTF-8 text. It offers a form-encoded POST, two
 * GET variants that add client identification headers and differ only in the versionName value,
 * and a direct file download. GET failures are logged through ExceptionClass and answered with the
 * server's error body when one exists, or null otherwise; POST and download errors reach the
 * caller. GetCheckRequest turns a server status string into a message and shows a modal MessageBox
 * for the listed error codes.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Web;
using System.Windows;
using System.Reflection;
using System.Collections.Generic;

namespace RenviRo.Tools
{
    public static class HttpPostRequestHelper
    {
        //body 的格式在任何情况下都为application/x-www-form-urlencoded
        //a=1&b=2 如a值为@#$%
        //则得到a=%40%23%24%25&b=2（value进行了urlencode）


        public static string HttpPostRequest(string url, IDictionary<string, string> parameters)//post
        {
            // Each call builds a fresh request. The 20000 ms Timeout bounds the waits for the
            // request stream and for the response.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded;charset=utf8";
            req.Timeout = 20000;
            // With null or empty parameters the request stream is never opened, so the POST is
            // sent with no body.
            if (parameters != null && parameters.Count > 0)
            {
                StringBuilder buffer = new StringBuilder();
                int i = 0;

                foreach (string key in parameters.Keys)
                {
                    // i only marks the first pair, so & goes between pairs and never leads. Keys
                    // are written as they are and only values are URL-encoded, e.g. {x:"a b",
                    // y:"1"} gives "x=a+b&y=1".
                    if (i > 0)
                    {
                        buffer.AppendFormat("&{0}={1}", key, HttpUtility.UrlEncode(parameters[key]));
                    }
                    else
                    {
                        buffer.AppendFormat("{0}={1}", key, HttpUtility.UrlEncode(parameters[key]));
                    }
                    i++;
                }
                // The body is sent as UTF-8 bytes, matching the charset named in the content type.
                byte[] data = Encoding.UTF8.GetBytes(buffer.ToString());
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }

            // GetResponse throws WebException for error statuses and timeouts. Nothing here
            // catches it, so callers have to.
            HttpWebResponse res = (HttpWebResponse)req.GetResponse();
            // 4.3 把响应流转换为文本
            StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.GetEncoding("UTF-8"));

            string back = sr.ReadToEnd();
            sr.Close();
            res.Close();
            req.Abort();
            return back;
        }

        /// <summary>
        /// Performs a GET with the client headers below and returns the body text. Unlike
        /// HttpPostRequest it catches WebException, so an HTTP error status still yields a string:
        /// the server's error body.
        /// </summary>
        public static string ExecuteGet(string url)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            // ReadWriteTimeout limits reads of the response stream to 10 s; the connection Timeout
            // keeps its default.
            request.ReadWriteTimeout = 10000;
            request.Headers.Add("versionName", "RenviRo");
            request.Headers.Add("versionCode", "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString());
            request.Headers.Add("ua", ComputerInfomationHelper.Instance().MacAddress);
            request.Headers.Add("device", "PC");
            HttpWebResponse response = null;
            try
            {
                response = request.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string content = reader.ReadToEnd();
                reader.Close();
                return content;
            }
            catch (WebException ex)
            {
                string exp = ExceptionClass.GetExceptionMsg(ex, "数据异常" + "\r\n");
                ExceptionClass.WriteException(exp);
                // Protocol errors carry the server's response, which is read and returned like
                // normal content. Connection failures and timeouts have no response and give null.
                // Callers therefore cannot tell an error body from a normal one by the return
                // value alone.
                response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string data = reader.ReadToEnd();
                            reader.Close();
                            stream.Close();
                            return data;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only "2000" returns true. Each listed 5xxx code shows its message in a blocking
        /// MessageBox and returns false; any other value returns false with the generic message and
        /// no dialog. status must not be null, since Equals is called on it.
        /// </summary>
        public static bool GetCheckRequest(string status, out string msg)
        {
            if (status.Equals("2000"))
            {
                msg = "操作超过";
                return true;
            }
            else if (status.Equals("5000"))
            {
                msg = "数据参数错误";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5001"))
            {
                msg = "文件上传失败";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5002"))
            {
                msg = "登录已过期";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5003"))
            {
                msg = "数据已存在";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5004"))
            {
                msg = "数据库操作错误";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5005"))
            {
                msg = "调用原子服务层出错";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5006"))
            {
                msg = "网络错误";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5007"))
            {
                msg = "其他错误";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5008"))
            {
                msg = "逻辑层错误";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5018"))
            {
                msg = "数据不存在";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5031"))
            {
                msg = "模板文件已存在";
                MessageBox.Show(msg);
                return false;
            }
            else if (status.Equals("5032"))
            {
                msg = "文件命名不合法";
                MessageBox.Show(msg);
                return false;
            }
            else
            {
                msg = "操作失败";
                return false;
            }
        }

        /// <summary>
        /// Downloads url synchronously into fileName with fixed browser-like headers. The call
        /// blocks until the transfer ends, and any exception from DownloadFile reaches the caller.
        /// </summary>
        public static void ReadWebFile(string url, string fileName)
        {
            WebClient wc = new WebClient();
            wc.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            //浏览器的标识 如IE6.0，在C#中正是使用HttpWebRequest的UserAgent属性。如不设置此属性，服务器会拒绝你的下载请求。        
            wc.Headers.Add("UserAgent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            //请求头被默认为application/x-gzip-compressed 压缩文件格式 设置为application/x-www-form-urlencoded 服务器会对你的请求执行decode  
            wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            wc.DownloadFile(url, fileName);
        }

        /// <summary>
        /// Same request, error handling and return rules as ExecuteGet; only the versionName header
        /// value differs.
        /// </summary>
        public static string ExecuteGetAppInfo(string url)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            request.ReadWriteTimeout = 10000;
            request.Headers.Add("versionName", "LabelMaster");
            request.Headers.Add("versionCode", "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString());
            request.Headers.Add("ua", ComputerInfomationHelper.Instance().MacAddress);
            request.Headers.Add("device", "PC");
            HttpWebResponse response = null;
            try
            {
                response = request.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string content = reader.ReadToEnd();
                reader.Close();
                return content;
            }
            catch (WebException ex)
            {
                string exp = ExceptionClass.GetExceptionMsg(ex, "数据异常" + "\r\n");
                ExceptionClass.WriteException(exp);
                response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string data = reader.ReadToEnd();
                            reader.Close();
                            stream.Close();
                            return data;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
