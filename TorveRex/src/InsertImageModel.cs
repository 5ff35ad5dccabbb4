/*
 * Carries the values for an image element: control and image names, a path, two BitmapSource
 * images, light and contrast, size and rotation numbers, and paper settings.
 */
using System.Windows.Media.Imaging;

namespace TorveRex
{
    public class InsertImageModel
    {
        public string ControlCName { set; get; }
        public string ControlImageName { set; get; }
        public string ImagePath { set; get; }
        public BitmapSource ImageBase { set; get; }
        /// <summary>
        /// Light and Contrast are doubles here, while JsonDemoModel keeps lightness and contrast as
        /// strings.
        /// </summary>
        public double Light { set; get; }
        public double Contrast { set; get; }

        public double Hlength { set; get; }
        public double Vlength { set; get; }
        public double Wlength { set; get; }
        public double Elength { set; get; }
        public bool IsSaveSize { set; get; }

        public double Rotate { set; get; }
        public BitmapSource ImageSource { set; get; }
        public double dBlank { set; get; }
        public double paperMargin { set; get; }
        public bool isHorizontal { set; get; }
    }
}
