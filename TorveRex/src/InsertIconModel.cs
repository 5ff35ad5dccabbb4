/*
 * Carries the values for an icon element: two class strings, a name and path, control and image
 * names, size and rotation numbers, paper settings and a list index.
 */
using System.Windows.Controls;

namespace TorveRex
{
    public class InsertIconModel
    {
        public string ClassA { set; get; }
        public string ClassB { set; get; }
        public string IconName { set; get; }
        public string Path { set; get; }

        public string ControlName { set; get; }
        public string ImageName { set; get; }
        public string DataContext { set; get; }
        /// <summary>
        /// ImageBase holds a live WPF Image control rather than image data, so the model keeps a
        /// reference to that UI element.
        /// </summary>
        public Image ImageBase { set; get; }

        
        public bool isAgin { set; get; }

        public double Hlength { set; get; }
        public double Vlength { set; get; }
        public double Wlength { set; get; }
        public double Elength { set; get; }
        public bool IsSaveSize { set; get; }

        public double Rotate { set; get; }
        public double dBlank { set; get; }
        public double paperMargin { set; get; }
        public bool isHorizontal { set; get; }
        public int SelectIndex { set; get; }
    }
}
