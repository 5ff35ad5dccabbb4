/*
 * Lets the user pick an outer image and set its size, offsets and rotation, then hands the edited
 * OuterModel back to whoever opened the window. The image list is built from the jpg, png and bmp
 * files under Data/Image/Outer in the application folder. When a model is passed in, its pixel
 * values are converted to millimetres for the spin boxes, with dBlank or paperMargin added to the
 * offsets depending on isHorizontal. Clicking or selecting an image stores its source string in
 * filePath. Submitting converts the boxes back to pixels, subtracts the same margins, writes them
 * into the model, raises TransfEvent and closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// OuterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OuterWindow : Window
    {
        /// <summary>
        /// Bound to lstFileManager before it is filled; being observable, the list shows items
        /// added afterwards.
        /// </summary>
        private ObservableCollection<LVData> LVDatas = new ObservableCollection<LVData>();

        /// <summary>
        /// Set by an image click or a list selection; while it is null or empty, submit leaves the
        /// model's FilePath unchanged.
        /// </summary>
        private string filePath;
        private OuterModel outerModel;

        public OuterWindow()
        {
            InitializeComponent();
            this.BindFileManager();
            this.SetListViewIitemsSource();
            // Without a model there is no repeated placement, so tab_point stays hidden.
            tab_point.Visibility = Visibility.Hidden;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        public OuterWindow(OuterModel _outerModel)
        {
            InitializeComponent();
            this.BindFileManager();
            this.SetListViewIitemsSource();
            outerModel = _outerModel;
            // The tab_point tab is shown only when the model is marked IsAgain.
            if (outerModel.IsAgain == true)
            {
                tab_point.Visibility = Visibility.Visible;
            }
            else
            {
                tab_point.Visibility = Visibility.Hidden;
            }
            DPI dpi = new DPI();
            wz_height.Value = dpi.GetPxToMm(outerModel.Elength);
            wz_width.Value = dpi.GetPxToMm(outerModel.Wlength);
            // For a horizontal layout the horizontal offset includes dBlank and the vertical one
            // includes paperMargin; otherwise the two are swapped. Submit subtracts the same
            // terms, so Hlength 100 px with dBlank 10 is shown as the millimetres of 110 px and
            // goes back as 110 − 10 px.
            if (outerModel.isHorizontal == true)
            {
                wz_horizontal.Value = dpi.GetPxToMm(outerModel.Hlength + outerModel.dBlank);
                wz_Vertical.Value = dpi.GetPxToMm(outerModel.Vlength + outerModel.paperMargin);
            }
            else
            {
                wz_horizontal.Value = dpi.GetPxToMm(outerModel.Hlength + outerModel.paperMargin);
                wz_Vertical.Value = dpi.GetPxToMm(outerModel.Vlength + outerModel.dBlank);
            }

            // The cast truncates, so a rotation such as 90.5 still checks rb_90; any value other
            // than 0, 90, 180 or 270 checks no button.
            int rotatenum = (int)outerModel.Rotate;
            if (rotatenum == 0)
                rb_0.IsChecked = true;
            else if (rotatenum == 90)
                rb_90.IsChecked = true;
            else if (rotatenum == 180)
                rb_180.IsChecked = true;
            else if (rotatenum == 270)
                rb_270.IsChecked = true;
        }

        /// <summary>
        /// Raised once by submit with the edited model; it is invoked without a null check, so the
        /// opener subscribes before the user can submit.
        /// </summary>
        public delegate void TransfDelegate(OuterModel outerModel);
        public event TransfDelegate TransfEvent;

        private void SetListViewIitemsSource()
        {
            //1.0加载外部图片
            string imgDirPath = AppDomain.CurrentDomain.BaseDirectory + "//Data//Image//Outer";
            // The three searches include subfolders and are joined in the order jpg, png, bmp;
            // Directory.GetFiles throws if the folder does not exist.
            string[] fileMask = Directory.GetFiles(imgDirPath, "*.jpg", SearchOption.AllDirectories);
            string[] fileMask_1 = Directory.GetFiles(imgDirPath, "*.png", SearchOption.AllDirectories);
            string[] fileMask_2 = Directory.GetFiles(imgDirPath, "*.bmp", SearchOption.AllDirectories);

            List<string> fInfos = new List<string>();

            fInfos.AddRange(fileMask);
            fInfos.AddRange(fileMask_1);
            fInfos.AddRange(fileMask_2);
            foreach (var item in fInfos)
            {
                // Both properties hold the full file path.
                LVDatas.Add(new LVData
                {
                    Name = item,
                    Pic = item
                });
            }
        }

        public class LVData
        {
            public string Name { get; set; }
            public string Pic { get; set; }
        }

        public void BindFileManager()
        {
            lstFileManager.ItemsSource = LVDatas;
        }

        /// <summary>
        /// Marking the event handled stops it bubbling further. A double-click's first press
        /// arrives with ClickCount 1 and already records the path; the second press, with
        /// ClickCount 2, records it again and submits.
        /// </summary>
        private void grid_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (e.ClickCount == 2)
            {
                if (sender is Grid)
                {
                    Grid grid = (Grid)sender;
                    foreach (var child in grid.Children)
                    {
                        if (child is Image)
                        {
                            Image img = (Image)child;
                            // This is the ImageSource's string form, typically a URI rather than
                            // the plain path the list was built from.
                            filePath = img.Source.ToString();
                            btn_submit_Click(sender, e);
                        }
                    }
                }
            }
            if (e.ClickCount == 1)
            {
                if (sender is Grid)
                {
                    Grid grid = (Grid)sender;
                    foreach (var child in grid.Children)
                    {
                        if (child is Image)
                        {
                            Image img = (Image)child;
                            filePath = img.Source.ToString();
                        }
                    }
                }
            }
        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {

            if (outerModel == null)
            {
                // With no model passed in, a new one is created so its other fields keep their
                // defaults.
                outerModel = new OuterModel();
            }
            if (!string.IsNullOrEmpty(filePath))
            {
                outerModel.FilePath = filePath;
            }
            // If no rotation button is checked, Rotate keeps its previous value.
            if (rb_0.IsChecked == true)
                outerModel.Rotate = (double)0;
            else if (rb_90.IsChecked == true)
                outerModel.Rotate = (double)90;
            else if (rb_180.IsChecked == true)
                outerModel.Rotate = (double)180;
            else if (rb_270.IsChecked == true)
                outerModel.Rotate = (double)270;
            DPI dpi = new DPI();
            outerModel.Elength = dpi.GetMmToPx((double)wz_height.Value);
            outerModel.Wlength = dpi.GetMmToPx((double)wz_width.Value);
            if (outerModel.isHorizontal == true)
            {
                // This reverses the constructor's conversion: millimetres go to pixels, then the
                // margin added on load is taken off again.
                outerModel.Hlength = dpi.GetMmToPx((double)wz_horizontal.Value) - outerModel.dBlank;
                outerModel.Vlength = dpi.GetMmToPx((double)wz_Vertical.Value) - outerModel.paperMargin;
            }
            else
            {
                outerModel.Hlength = dpi.GetMmToPx((double)wz_horizontal.Value) - outerModel.paperMargin;
                outerModel.Vlength = dpi.GetMmToPx((double)wz_Vertical.Value) - outerModel.dBlank;
            }
            TransfEvent.Invoke(outerModel);
            // Closing comes after the event so the subscriber receives the model while the window
            // still exists.
            this.Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clearing a box would leave Value null and break the (double) casts in submit, so the
        /// previous value is put back instead.
        /// </summary>
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.DoubleUpDown dUpDown = sender as Xceed.Wpf.Toolkit.DoubleUpDown;

            if (dUpDown != null)
            {
                if (!dUpDown.Value.HasValue)
                {
                    dUpDown.Value = (double)e.OldValue;
                }
            }
        }

        //点击ListViewItem进行选中操作
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (this.lstFileManager.SelectedItem != null)
            {

                // Reaches the template's Image by going from the item to its generated container,
                // then to the container's ContentPresenter, then looking up img_1 by name in that
                // presenter's template.
                ListBoxItem item = (ListBoxItem)this.lstFileManager.ItemContainerGenerator.ContainerFromItem(this.lstFileManager.SelectedItem);
                var itemPresenter = SearchVisualTree<ContentPresenter>(item);
                DataTemplate dataTemplate = itemPresenter.ContentTemplate;
                var image = dataTemplate.FindName("img_1", itemPresenter) as Image;
                filePath = image.Source.ToString();
            }
        }
        //查找可视化树中某一类型的节点
        //使用递归 根节点开始
        private T SearchVisualTree<T>(DependencyObject tarElem) where T : DependencyObject
        {
            // Depth-first, children in index order; it returns the first descendant of type T and
            // never the root itself. It returns null for a null root or when no descendant
            // matches.
            if (tarElem != null)
            {
                //检查子节点，深度优先进行遍历
                int count = VisualTreeHelper.GetChildrenCount(tarElem);
                if (count == 0)
                    return null;
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(tarElem, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    else
                    {
                        var child_result = SearchVisualTree<T>(child);
                        if (child_result != null)
                        {
                            return child_result;
                        }
                    }
                }
                return null;
            }
            else
                return null;
        }
    }
}
