/*
 * Converts images between WPF types (BitmapImage, BitmapSource, Image controls) and GDI+ bitmaps
 * or encoded byte arrays, and offers grayscale, crop and in-place mirror operations. HBITMAP
 * handles made by GetHbitmap are released through the DeleteObject import once WPF has built its
 * source from them. transferToNv and transferToNvH pack a bitmap at one bit per pixel behind a
 * four-byte size header, classifying each pixel with isDot and packing eight flags per byte with
 * bitArr2Byte. Several conversions catch every exception and return null.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Interop;

namespace RenviRo.Tools
{
    public static class ImageHelper
    {
        /// <summary>
        /// Frees a GDI object such as the HBITMAP from Bitmap.GetHbitmap. The garbage collector
        /// does not release these handles, so each one must be passed here.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 输出为Png
        /// </summary>
        /// <param name="imageC">image.Source as BitmapImage</param>
        /// <returns></returns>
        public static byte[] GetJPGFromImageControl(BitmapImage imageC)
        {
            // The output is PNG-encoded. ToArray is read after Dispose, which MemoryStream allows
            // because its buffer outlives closing.
            MemoryStream ms = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(imageC));
            encoder.Save(ms);
            ms.Dispose();
            ms.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Image转换成Byte类型
        /// </summary>
        /// <param name="image">System.Drawing.Image类型对象</param>
        /// <returns>对象不为空则返回转换后的数据，否则返回Null</returns>
        public static byte[] ImageToBytes(System.Drawing.Image image)
        {
            // image must not be null. RawFormat is the format the image was loaded from. A format
            // outside the five handled here, such as TIFF or a bitmap created in memory, saves
            // nothing, and an empty array is returned.
            ImageFormat format = image.RawFormat;
            using (MemoryStream ms = new MemoryStream())
            {
                if (format.Equals(ImageFormat.Jpeg))
                {
                    image.Save(ms, ImageFormat.Jpeg);
                }
                else if (format.Equals(ImageFormat.Png))
                {
                    image.Save(ms, ImageFormat.Png);
                }
                else if (format.Equals(ImageFormat.Bmp))
                {
                    image.Save(ms, ImageFormat.Bmp);
                }
                else if (format.Equals(ImageFormat.Gif))
                {
                    image.Save(ms, ImageFormat.Gif);
                }
                else if (format.Equals(ImageFormat.Icon))
                {
                    image.Save(ms, ImageFormat.Icon);
                }
                byte[] buffer = new byte[ms.Length];
                //Image.Save()会改变MemoryStream的Position，需要重新Seek到Begin
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }

        public static byte[] GetByteImage(System.Windows.Controls.Image img)
        {
            byte[] data = null;
            // For a non-null control, its source goes through GetBitmap, is copied and is
            // re-encoded as JPEG, so the bytes carry no alpha channel.
            if (!img.Equals(null))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ImageHelper.GetBitmap(img));
                    bmp.Save(ms, ImageFormat.Jpeg);
                    data = new byte[ms.Length];
                    ms.Position = 0;
                    ms.Read(data, 0, Convert.ToInt32(data.Length));
                }
            }
            return data;
        }

        /// <summary>
        /// WPF的图像类型转换成Bitmap类型
        /// </summary>
        /// <param name="image">图像控件，其Source为BitmapSource</param>
        /// <returns></returns>
        public static unsafe System.Drawing.Bitmap GetBitmap(System.Windows.Controls.Image image)
        {
            // image.Source must be a BitmapSource with 32 bits per pixel, because the pixels are
            // reinterpreted below as Format32bppPArgb.
            BitmapSource source = image.Source as BitmapSource;
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            // Stride is width times bytes per pixel, rounded up: 100 pixels at 32 bpp gives 100 *
            // 4 = 400 bytes per row.
            int stride = width * ((source.Format.BitsPerPixel + 7) / 8);
            byte[] bits = new byte[height * stride];
            source.CopyPixels(bits, stride, 0);
            fixed (byte* pB = bits)
            {
                IntPtr ptr = new IntPtr(pB);
                // This Bitmap only wraps the pinned array, which is valid inside the fixed block.
                // The copy built from it owns its own pixels, so it stays usable after the wrapper
                // is disposed and the array is unpinned.
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, stride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ptr))
                {
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }

        /// <summary>
        /// Bitmap转换成System.Windows.Media.ImageSource
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static ImageSource BitmapToImageSource(System.Drawing.Bitmap bmp)
        {
            try
            {
                // The HBITMAP is deleted as soon as WPF has built the BitmapSource from it.
                IntPtr ptr = bmp.GetHbitmap();

                BitmapSource bitmapSource = System.Windows.Interop.Imaging
                            .CreateBitmapSourceFromHBitmap
                                  (ptr,
                                   IntPtr.Zero,
                                   System.Windows.Int32Rect.Empty,
                                                    BitmapSizeOptions.FromEmptyOptions());

                DeleteObject(ptr);

                return bitmapSource;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// byte[]转换成System.Windows.Media.ImageSource
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static ImageSource BytesToImageSource(byte[] buffer)
        {
            try
            {
                // GDI+ decodes the buffer, then it goes through an HBITMAP to a WPF BitmapSource.
                // A null or undecodable buffer makes a constructor throw, which yields null.
                MemoryStream ms = new MemoryStream(buffer);
                System.Drawing.Bitmap btm = new System.Drawing.Bitmap(ms);
                IntPtr ptr = btm.GetHbitmap();

                BitmapSource bitmapSource = System.Windows.Interop.Imaging
                                              .CreateBitmapSourceFromHBitmap
                                                            (ptr,
                                                             IntPtr.Zero,
                                                             System.Windows.Int32Rect.Empty,
                                                                          BitmapSizeOptions.FromEmptyOptions());

                DeleteObject(ptr);
                ms.Close();
                btm.Dispose();

                return bitmapSource;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// BitmapSource转换成BitmapImage
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        public static BitmapImage ToBitmapImage(BitmapSource bitmapSource)
        {
            try
            {
                // Round-trips the source through an in-memory PNG, so the result is a
                // stream-decoded BitmapImage whatever the input's concrete type.
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                MemoryStream ms = new MemoryStream();
                BitmapImage bmpImage = new BitmapImage();

                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                encoder.Save(ms);
                ms.Position = 0;
                bmpImage.BeginInit();
                bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                bmpImage.StreamSource = ms;
                // OnLoad decodes the image during EndInit, so the stream can be closed afterwards.
                // Callers get null on any exception.
                bmpImage.EndInit();
                ms.Close();

                return bmpImage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// byte转换成BitmapImage
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static BitmapImage BytesToBitmapImage(byte[] buffer ,bool isInsert=false, bool isSetBackground = false)
        {
            BitmapImage image = null;
            try
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // CreateOptions is assigned, not combined: with both flags true, only
                    // IgnoreImageCache takes effect.
                    if (isInsert)
                    {
                        image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    }
                    if (isSetBackground)
                    {
                        image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    }
                    image.StreamSource = ms;
                    image.EndInit();
                    // Freezing makes the image read-only, so it can be used from threads other
                    // than the one that decoded it.
                    image.Freeze();
                    ms.Dispose();
                    ms.Close();
                }
                GC.Collect();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 将Bitmap对象转化为NV公章专用的数据格式，黑色1，其他0
        /// 公章，按照8*8瓜分成块，每块数据是8字节，64个像素，4*64=32m字节的数据
        /// 第0字节表示block的总数，第1字节*256+第0字节表示块总数量
        /// 第2字节表示block的高度，第3字节*256+第2字节表示block的高度
        /// 按照“横行取8个点”生成每个字节，注意是当前block第一行的8个点，而非当前byte所在行的8个点
        /// 8个点与字节中0-7位对应,如果点的颜色是黑色，对应的位置1，否则对应位置0
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static byte[] transferToNvH(System.Drawing.Bitmap bitmap)
        {
            // Row-major packing. Each row is cut into kx groups of eight pixels, left to right,
            // one byte per group; columns past the last full group are dropped. Header bytes 0-1
            // hold kx and bytes 2-3 hold h, low byte first. Example: a 17-wide, 2-high bitmap
            // gives kx = 2 and length 4 + 2 * 2 = 8, with pic[4]..pic[7] holding row 0 left, row 0
            // right, row 1 left and row 1 right. A bitmap narrower than 8 yields only the header.
            int w = bitmap.Width;
            int h = bitmap.Height;
            int basestart = 4;
            int kx = w / 8;
            w = kx * 8;
            int flag;
            int count = 3;
            // bits is never cleared. Every entry is rewritten within each group because w is a
            // multiple of 8.
            byte[] bits = new byte[8];
            byte[] pic = new byte[basestart + kx * h];

            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    flag = j % 8;
                    // A byte is emitted at the start of each 8-pixel group, from the bits of the
                    // previous group, and the last group after the loop. The first write lands on
                    // pic[3], which the header assignment below overwrites.
                    if (flag == 0)
                    {
                        pic[count++] = bitArr2Byte(bits);
                    }

                    System.Drawing.Color c = bitmap.GetPixel(j, i);
                    int c1 = c.ToArgb();
                    bits[flag] = isDot(c1);
                }
            }
            // Emits the final group into the last index, basestart + kx * h - 1, so each data slot
            // is filled exactly once.
            pic[count] = bitArr2Byte(bits);
            pic[0] = (byte)(kx % 256);
            pic[1] = (byte)(kx / 256);
            pic[2] = (byte)(h % 256);
            pic[3] = (byte)(h / 256);
            return pic;
        }
        /// <summary>
        /// Column-major packing. Each column is walked top to bottom in groups of eight rows, one
        /// byte per group, with the topmost pixel in the high bit; width and height are cut to
        /// multiples of 8. Header bytes 0-1 hold kx and bytes 2-3 hold ky, low byte first. Example:
        /// a 16 x 16 bitmap gives 4 + 16 * 2 = 36 bytes; pic[4] holds column 0 rows 0-7, pic[5]
        /// column 0 rows 8-15, and pic[35] column 15 rows 8-15.
        /// </summary>
        public static byte[] transferToNv(System.Drawing.Bitmap bitmap)
        {
            int w = bitmap.Width;
            int h = bitmap.Height;
            int basestart = 4;
            int kx = w / 8;
            int ky = h / 8;
            w = kx * 8;
            h = ky * 8;
            int flag;
            int count = 3;
            byte[] bits = new byte[8];
            byte[] pic = new byte[basestart + w * ky];

            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    flag = j % 8;
                    // The byte for the previous eight rows is stored when a new group starts, the
                    // same deferred write used in transferToNvH.
                    if (flag == 0)
                    {
                        pic[count++] = bitArr2Byte(bits);
                    }

                    System.Drawing.Color c = bitmap.GetPixel(i, j);
                    int c1 = c.ToArgb();
                    bits[flag] = isDot(c1);
                }
            }
            pic[count] = bitArr2Byte(bits);
            pic[0] = (byte)(kx % 256);
            pic[1] = (byte)(kx / 256);
            pic[2] = (byte)(ky % 256);
            pic[3] = (byte)(ky / 256);
            return pic;
        }
        /// <summary>
        /// Packs eight flags into a byte, with bits[0] as the highest bit and bits[7] the lowest;
        /// only the value 1 sets a bit. Example: {1,0,0,0,0,0,0,1} gives 128 + 1 = 129.
        /// </summary>
        public static byte bitArr2Byte(byte[] bits)
        {
            byte b = 0;
            for (int i = 0; i < 7; i++)
            {
                if (bits[i] == 1)
                {
                    b++;
                }
                b <<= 1;
            }
            if (bits[7] == 1)
                b++;
            return b;
        }

        //判断rgb是否为黑色，是黑色为1，否则为0
        private static byte isDot(int color)
        {
            // Truncated luminance: up to 128 counts as dark (1) and above 128 as light (0). For
            // example, (200,200,200) gives 200, which is light. Alpha is ignored, so a transparent
            // pixel is judged by its RGB alone.
            int[] rgb = getRGB(color);
            int gray = (int)(0.299 * rgb[0] + 0.587 * rgb[1] + 0.114 * rgb[2]);
            if (gray > 128)
            {
                return 0;
            }
            else
            {

                return 1;
            }
        }

        //将int的color解析成rgb
        public static int[] getRGB(int color)
        {
            // ToArgb packs the colour as 0xAARRGGBB, so masks and shifts extract each channel;
            // e.g. 0xFF102030 gives R 16, G 32 and B 48.
            int R = (color & 0xff0000) >> 16;
            int G = (color & 0x00ff00) >> 8;
            int B = (color & 0x0000ff);
            return new int[] { R, G, B };
        }

        /// <summary>
        /// 灰度化,0-Gray,1-OnlyRed , 2-Gray2
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap GrayImage(System.Drawing.Bitmap bmp,int type)
        {
            // Writes into a new opaque bitmap of the same size; bmp is only read. type 0 averages
            // the channels, e.g. (10,20,31) gives 20. type 1 takes the largest channel, e.g.
            // (10,200,50) gives 200. type 2 sums weighted channels, each truncated separately. Any
            // other type leaves rgb at 0, which gives an all-black image.
            int Y = bmp.Height;
            int X = bmp.Width;

            System.Drawing.Bitmap result = new System.Drawing.Bitmap(X, Y);
            LockBitmap lbmp = new LockBitmap(bmp);
            LockBitmap lresult = new LockBitmap(result);
            lbmp.LockBits();
            lresult.LockBits();

            System.Drawing.Color color;
            for (int x = 0; x < X; x++)
            {
                for (int y = 0; y < Y; y++)
                {
                    color = lbmp.GetPixel(x, y);

                    int r, g, b, rgb=0;
                    r = color.R;
                    g = color.G;
                    b = color.B;

                    //灰度算法
                    switch (type)
                    {
                        case 0:
                            rgb = (r + g + b) / 3;
                            break;
                        case 1:
                            rgb = r > g ? r : g;
                            rgb = rgb > b ? rgb : b;
                            break;
                        case 2:
                            rgb = (int)(0.3 * r) + (int)(0.59 * g) + (int)(0.11 * b);
                            break;
                        default:
                            break;
                    }

                    lresult.SetPixel(x, y, System.Drawing.Color.FromArgb(rgb, rgb, rgb));
                }
            }
            lbmp.UnlockBits();
            lresult.UnlockBits();
            return result;
        }

        /// <summary>
        /// 裁剪出来的bitmap图片
        /// </summary>
        /// <param name="b">原始位图</param>
        /// <param name="StartX">要开始裁剪位图的X坐标</param>
        /// <param name="StartY">要开始裁剪位图的Y坐标</param>
        /// <param name="iWidth">裁剪位图的宽度</param>
        /// <param name="iHeight">裁剪位图的高度</param>
        /// <returns></returns>
        public static System.Drawing.Bitmap GetCutOutBitmap(System.Drawing.Bitmap b, int StartX, int StartY, int iWidth, int iHeight)
        {
            // Returns null for a null source, for a start at or beyond the right or bottom edge,
            // or for any exception while drawing, such as a zero or negative size making the
            // Bitmap constructor throw.
            if (b == null)
            {
                return null; //原始位图为空 
            }
            int w = b.Width;
            int h = b.Height;
            if (StartX >= w || StartY >= h)
            {
                return null;//开始裁剪的位置超出位图的宽高 
            }
            // The size is clipped to the source edge: on a 100-pixel-wide bitmap, StartX 80 with
            // iWidth 40 becomes iWidth 20.
            if (StartX + iWidth > w)
            {
                iWidth = w - StartX; //根据开始的X坐标决定宽度 
            }
            if (StartY + iHeight > h)
            {
                iHeight = h - StartY; //根据开始的Y坐标决定高度 
            }
            try
            {
                System.Drawing.Bitmap bmpOut = new System.Drawing.Bitmap(iWidth, iHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmpOut);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // The source and destination rectangles are the same size, so the region is copied
                // 1:1.
                g.DrawImage(b, new System.Drawing.Rectangle(0, 0, iWidth, iHeight), new System.Drawing.Rectangle(StartX, StartY, iWidth, iHeight), System.Drawing.GraphicsUnit.Pixel);
                g.Dispose();
                return bmpOut;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Turns b1 gray in place by averaging its channels and returns the same instance. Alpha
        /// becomes 255 because three-argument FromArgb is opaque. The clamps never trigger, since
        /// an average of values in 0..255 stays in that range.
        /// </summary>
        public static System.Drawing.Bitmap GetGrayImage(System.Drawing.Bitmap b1)
        {
            System.Drawing.Color col = new System.Drawing.Color();
            int width = b1.Width;
            int height = b1.Height;
            int red, green, blue, avg;
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                {

                    col = b1.GetPixel(i, j);
                    red = col.R;
                    green = col.G;
                    blue = col.B;
                    avg = (red + green + blue) / 3;
                    if (avg < 0) avg = 0;
                    if (avg > 255) avg = 255;
                    //此处可适时调整灰色的色阶        
                    System.Drawing.Color n = System.Drawing.Color.FromArgb(avg, avg, avg);
                    b1.SetPixel(i, j, n);
                }

            return b1;
        }

        /// <summary>
        /// Mirrors the top-left width x height region in place. Offsets assume 4 bytes per pixel
        /// and rows exactly width * 4 bytes apart, which holds when width is the full width of a
        /// 32-bit bitmap. direction 0 flips horizontally; any other value flips vertically.
        /// </summary>
        public static void BitmapMirror(System.Drawing.Bitmap curBitmap, int width,int height, int direction)
        {
            System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(0, 0, width, height);
            System.Drawing.Imaging.BitmapData srcBmpData = curBitmap.LockBits(srcRect, System.Drawing.Imaging.ImageLockMode.ReadWrite, curBitmap.PixelFormat);
            IntPtr scan0 = srcBmpData.Scan0;
            int length = width * height * 4;
            byte[] srcPix = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(scan0, srcPix, 0, length);

            int halfWidth = width / 2;
            int halfHeight = height / 2;

            //direction: 0-水平翻转，1-垂直翻转
            byte tmp;
            // In each row, pixel j swaps its four bytes with pixel width - 1 - j. With width 5,
            // bytes 0-3 swap with bytes 16-19, and the middle pixel stays.
            if (direction == 0)
            {
                for (int i = 0; i < height; i++)
                    for (int j = 0; j < halfWidth; j++)
                    {
                        int index1 = i * width * 4 + 4 * j;
                        int index2 = (i + 1) * width * 4 - (1 + j) * 4;

                        tmp = srcPix[index1];
                        srcPix[index1] = srcPix[index2];
                        srcPix[index2] = tmp;
                        index1 = i * width * 4 + 4 * j + 1;
                        index2 = (i + 1) * width * 4 - (1 + j) * 4 + 1;

                        tmp = srcPix[index1];
                        srcPix[index1] = srcPix[index2];
                        srcPix[index2] = tmp;

                        index1 = i * width * 4 + 4 * j + 2;
                        index2 = (i + 1) * width * 4 - (1 + j) * 4 + 2;

                        tmp = srcPix[index1];
                        srcPix[index1] = srcPix[index2];
                        srcPix[index2] = tmp;

                        index1 = i * width * 4 + 4 * j + 3;
                        index2 = (i + 1) * width * 4 - (1 + j) * 4 + 3;
                        tmp = srcPix[index1];
                        srcPix[index1] = srcPix[index2];
                        srcPix[index2] = tmp;
                    }
            }
            else
            {// 垂直翻转
                // In each column, row j swaps with row height - 1 - j; with height 4, rows 0 and 3
                // swap, then rows 1 and 2.
                for (int i = 0; i < width; i++)
                    for (int j = 0; j < halfHeight; j++)
                    {
                        int index1 = j * width * 4 + i * 4;
                        int index2 = (height - j - 1) * width * 4 + i * 4;
                        tmp = srcPix[index1];
                        srcPix[index1] = srcPix[index2];
                        srcPix[index2] = tmp;

                        index1 = j * width * 4 + i * 4 + 1;
                        index2 = (height - j - 1) * width * 4 + i * 4 + 1;
                        tmp = srcPix[index1];
                        srcPix[index1] = srcPix[index2];
                        srcPix[index2] = tmp;

                        index1 = j * width * 4 + i * 4 + 2;
                        index2 = (height - j - 1) * width * 4 + i * 4 + 2;
                        tmp = srcPix[index1];
                        srcPix[index1] = srcPix[index2];
                        srcPix[index2] = tmp;

                        index1 = j * width * 4 + i * 4 + 3;
                        index2 = (height - j - 1) * width * 4 + i * 4 + 3;
                        tmp = srcPix[index1];
                        srcPix[index1] = srcPix[index2];
                        srcPix[index2] = tmp;
                    }

            }

            // The pixels are written back before UnlockBits, since Scan0 is only valid while the
            // bits are locked.
            System.Runtime.InteropServices.Marshal.Copy(srcPix, 0, scan0, length);
            curBitmap.UnlockBits(srcBmpData);
        }

    }
}
