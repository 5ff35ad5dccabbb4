/*
 * Builds a multipart/form-data request body. Text fields and files each become a separate part
 * that opens with a boundary line. PrepareFormData joins the parts and the closing boundary into
 * the bytes that GetFormData returns. It must run after the last Add call; before that,
 * GetFormData returns an empty array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RenviRo.Tools
{
    /// <summary>
    /// multipart/form-data 请求体
    /// </summary>
    public class MsMultiPartFormData
    {
        private readonly List<byte[]> parts = new List<byte[]>();
        private byte[] formData = new byte[0];

        public MsMultiPartFormData()
        {
            // Tick count in hex, so instances created at different moments get different
            // boundaries; the boundary must not occur inside any part's content.
            Boundary = "----------" + DateTime.Now.Ticks.ToString("x");
        }

        /// <summary>
        /// 分隔各部分的边界，须与请求头 Content-Type 中的一致
        /// </summary>
        public string Boundary { get; private set; }

        public void AddFormField(string name, string value)
        {
            string part = "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n";
            parts.Add(Encoding.UTF8.GetBytes(part));
        }

        public void AddStreamFile(string name, string fileName, byte[] data)
        {
            string head = "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
            MemoryStream part = new MemoryStream();
            byte[] headBytes = Encoding.UTF8.GetBytes(head);
            part.Write(headBytes, 0, headBytes.Length);
            part.Write(data, 0, data.Length);
            // CRLF ends the file data before the next boundary line.
            part.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
            parts.Add(part.ToArray());
        }

        /// <summary>
        /// 把已添加的各部分与结束边界合成请求体
        /// </summary>
        public void PrepareFormData()
        {
            MemoryStream body = new MemoryStream();
            foreach (byte[] part in parts)
                body.Write(part, 0, part.Length);
            // The closing boundary carries two trailing hyphens.
            byte[] end = Encoding.UTF8.GetBytes("--" + Boundary + "--\r\n");
            body.Write(end, 0, end.Length);
            formData = body.ToArray();
        }

        public byte[] GetFormData()
        {
            return formData;
        }
    }
}
