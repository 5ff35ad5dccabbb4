/*
 * A WPF dialog for picking an icon image from a two-level category tree and, when an existing
 * insertion is edited, adjusting its size, position and rotation in millimetres. Both constructors
 * load the category list for the current printer and fill the top-level combo box. Selecting a
 * top-level entry fills the sub-level combo, and selecting a sub-level entry fetches that group's
 * icons and sets them as the DataContext through MainViewModel. Grid clicks and list selection
 * record the chosen Image in the shared image field. Submit writes the selection, and in edit mode
 * the measurements converted to pixels, into the model, raises TransfEvent with it and closes the
 * window.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using RenviRo.Tools;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace RenviRo
{
    /// <summary>
    /// InsertIconWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InsertIconWindow : Window
    {
        string filePath;
        /// <summary>
        /// Stays null when the parameterless constructor is used; btn_submit_Click creates it on
        /// demand.
        /// </summary>
        InsertIconModel insertIconModel;

        /// <summary>
        /// Subscribers receive the filled model just before the window closes.
        /// </summary>
        public event TransfDelegate TransfEvent;
        public delegate void TransfDelegate(InsertIconModel insertIconModel);
        /// <summary>
        /// The last Image picked by a grid click or a list selection; submit copies it into
        /// ImageBase.
        /// </summary>
        Image image = null;

        List<IconClassModel> iconClassList = null;
        /// <summary>
        /// Index of the last list selection, set in ListBox_SelectionChanged.
        /// </summary>
        int selectIndex = 0;

        /// <summary>
        /// Opens the dialog for a new insertion, so the position and size tab is hidden and only an
        /// icon can be chosen.
        /// </summary>
        public InsertIconWindow()
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Hidden;
            ObmetiaBackstageSelectHelper obmetiaBackstageSelectHelper = new ObmetiaBackstageSelectHelper();
            // All category levels are fetched in one call; SetIconClassA and SetIconClassB filter
            // this list rather than querying again.
            iconClassList = obmetiaBackstageSelectHelper.GetIconClass(Global.printerInfoModel.checkPrinterNum);
            SetIconClassA();
        }
        /// <summary>
        /// Opens the dialog for an existing insertion; the model stores pixels, which are shown
        /// here in millimetres through DPI.GetPxToMm.
        /// </summary>
        public InsertIconWindow(InsertIconModel _insertIconModel)
        {
            InitializeComponent();
            insertIconModel = _insertIconModel;
            tab_point.Visibility = Visibility.Visible;
            DPI dpi = new DPI();
            wz_height.Value = dpi.GetPxToMm(insertIconModel.Elength);
            wz_width.Value = dpi.GetPxToMm(insertIconModel.Wlength);
            // The orientation decides which offset each field includes. For example, with
            // isHorizontal true, Hlength 100 px and dBlank 20 px, the horizontal field shows the
            // millimetre value of 120 px. btn_submit_Click subtracts the same offsets in the same
            // orientation.
            if (insertIconModel.isHorizontal)
            {
                wz_horizontal.Value = dpi.GetPxToMm(insertIconModel.Hlength + insertIconModel.dBlank);
                wz_Vertical.Value = dpi.GetPxToMm(insertIconModel.Vlength + insertIconModel.paperMargin);
            }
            else
            {
                wz_horizontal.Value = dpi.GetPxToMm(insertIconModel.Hlength + insertIconModel.paperMargin);
                wz_Vertical.Value = dpi.GetPxToMm(insertIconModel.Vlength + insertIconModel.dBlank);
            }

            // The cast truncates any fractional angle; a value other than 0, 90, 180 or 270 leaves
            // all four radio buttons unchecked by this code.
            int Rotate = (int)insertIconModel.Rotate;
            if (Rotate == 0)
                rb_0.IsChecked = true;
            else if (Rotate == 90)
                rb_90.IsChecked = true;
            else if (Rotate == 180)
                rb_180.IsChecked = true;
            else if (Rotate == 270)
                rb_270.IsChecked = true;

            ObmetiaBackstageSelectHelper obmetiaBackstageSelectHelper = new ObmetiaBackstageSelectHelper();
            iconClassList = obmetiaBackstageSelectHelper.GetIconClass(Global.printerInfoModel.checkPrinterNum);
            SetIconClassA();
        }



        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the window handle exists, which is when IconHelper can act on the window.
            IconHelper.RemoveIcon(this);
        }
        private void SetIconClassA()
        {
            // Level 0 entries are the top-level categories. Setting SelectedIndex raises
            // comb_1_SelectionChanged, which fills the second combo box. In edit mode the entry
            // whose MaterialGroupId equals ClassA is selected; if none matches, nothing is
            // selected and the second combo box is not filled.
            if (iconClassList != null && iconClassList.Count > 0)
            {
                List<IconClassModel> list = iconClassList.FindAll(o => o.Level == 0);
                comb_1.ItemsSource = list;
                if (insertIconModel != null && insertIconModel.isAgin)
                {
                    if (list != null && list.Count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].MaterialGroupId == insertIconModel.ClassA)
                            {
                                comb_1.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    comb_1.SelectedIndex = 0;
                }

            }
        }
        #region 绑定文件管理
        /// <summary>
        /// Collects every jpg, then png, then bmp file under the folder and its subfolders, and
        /// adds each path as both Name and Pic. Directory.GetFiles throws if the folder does not
        /// exist.
        /// </summary>
        private void SetListViewIitemsSource()
        {
            string directoryPath = AppDomain.CurrentDomain.BaseDirectory + "//Data//Image//2警告";
            string[] files = System.IO.Directory.GetFiles(directoryPath, "*.jpg", SearchOption.AllDirectories);
            string[] files1 = System.IO.Directory.GetFiles(directoryPath, "*.png", SearchOption.AllDirectories);
            string[] files2 = System.IO.Directory.GetFiles(directoryPath, "*.bmp", SearchOption.AllDirectories);

            List<string> stringList = new List<string>();
            stringList.AddRange(files);
            stringList.AddRange(files1);
            stringList.AddRange(files2);

            foreach (var itemstr in stringList)
            {
                LVDatas.Add(new LVData()
                {
                    Name = itemstr,
                    Pic = itemstr
                });
            }
        }

        public void BindFileManager()
        {

        }
        public class LVData
        {
            public string Name { get; set; }
            public string Pic { get; set; }
        }


        #endregion



        ObservableCollection<LVData> LVDatas = new ObservableCollection<LVData>();

        /// <summary>
        /// Marking the event handled stops it from bubbling to parent elements. When the sender is
        /// not a Grid or holds no Image, image keeps its previous value.
        /// </summary>
        private void grid_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // A double-click arrives after a ClickCount 1 event for its first click, so image is
            // already set; this branch selects it again and submits at once.
            if (e.ClickCount == 2)
            {
                if (sender is Grid)
                {
                    Grid grid = (Grid)sender;
                    foreach (UIElement item in grid.Children)
                    {
                        if (item is Image)
                        {
                            Image img = (Image)item;
                            image = img;

                            //图片双击选择之后直接关闭窗口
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
                    // If the grid holds several Image children, the last one wins.
                    foreach (UIElement item in grid.Children)
                    {
                        if (item is Image)
                        {
                            Image img = (Image)item;
                            image = img;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In edit mode each value is copied only when its control has one, so an empty combo box
        /// or no picked image keeps the model's previous ClassA, ClassB or ImageBase.
        /// </summary>
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            if (insertIconModel == null)
            {
                insertIconModel = new InsertIconModel();
            }

            if (insertIconModel.isAgin)
            {
                if (comb_1.SelectedValue != null)
                {
                    insertIconModel.ClassA = comb_1.SelectedValue.ToString();
                }
                if (comb_2.SelectedValue != null)
                {
                    insertIconModel.ClassB = comb_2.SelectedValue.ToString();
                }
                if (image != null)
                {
                    insertIconModel.ImageBase = image;
                }
                if (rb_0.IsChecked == true)
                    insertIconModel.Rotate = 0;
                else if (rb_90.IsChecked == true)
                    insertIconModel.Rotate = 90;
                else if (rb_180.IsChecked == true)
                    insertIconModel.Rotate = 180;
                else if (rb_270.IsChecked == true)
                    insertIconModel.Rotate = 270;

                DPI dpi = new DPI();
                // Value.Value needs each field to hold a number; DoubleUpDown_ValueChanged puts
                // back the old value whenever a field is cleared.
                insertIconModel.Elength = dpi.GetMmToPx(wz_height.Value.Value);
                insertIconModel.Wlength = dpi.GetMmToPx(wz_width.Value.Value);
                if (insertIconModel.isHorizontal)
                {
                    insertIconModel.Hlength = dpi.GetMmToPx(wz_horizontal.Value.Value) - insertIconModel.dBlank;
                    insertIconModel.Vlength = dpi.GetMmToPx(wz_Vertical.Value.Value) - insertIconModel.paperMargin;
                }
                else
                {
                    insertIconModel.Hlength = dpi.GetMmToPx(wz_horizontal.Value.Value) - insertIconModel.paperMargin;
                    insertIconModel.Vlength = dpi.GetMmToPx(wz_Vertical.Value.Value) - insertIconModel.dBlank;
                }
            }
            else
            {
                // A new insertion needs both an image and a subcategory; otherwise the message is
                // shown and the window stays open.
                if (image == null || comb_2.SelectedValue == null)
                {
                    MessageBox.Show("请选择插入的图标");
                    return;
                }
                // This path needs both combo boxes to have a selection; it is reached only after
                // an image was picked and a subcategory is selected, which implies a selected
                // top-level category.
                insertIconModel.ClassA = comb_1.SelectedValue.ToString();
                insertIconModel.ClassB = comb_2.SelectedValue.ToString();
                insertIconModel.ImageBase = image;
            }

            // The model is handed to subscribers before Close, so they get it while the dialog
            // still exists.
            TransfEvent(insertIconModel);
            Close();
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
        /// The selected value is used as the parent id when the sub-level entries are filtered.
        /// </summary>
        private void comb_1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comb_1.SelectedValue != null)
            {
                string selectValue = comb_1.SelectedValue.ToString();
                SetIconClassB(selectValue);
            }
        }
        /// <summary>
        /// Shows the children of parentId in comb_2. Setting SelectedIndex raises
        /// comb_2_SelectionChanged, which loads that group's icons. In edit mode the entry matching
        /// ClassB is selected; with no match nothing is selected and no icons are loaded.
        /// </summary>
        private void SetIconClassB(string parentId)
        {
            if (iconClassList != null && iconClassList.Count > 0)
            {
                List<IconClassModel> list = iconClassList.FindAll(o => o.ParentId == parentId);
                comb_2.ItemsSource = list;
                if (insertIconModel != null && insertIconModel.isAgin)
                {
                    if (list != null && list.Count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].MaterialGroupId == insertIconModel.ClassB)
                            {
                                comb_2.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    comb_2.SelectedIndex = 0;
                }

            }
        }

        /// <summary>
        /// Each subcategory change replaces the DataContext with a new MainViewModel over that
        /// group's icons. When the fetch returns null, the previous icons stay shown.
        /// </summary>
        private void comb_2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comb_2.SelectedValue != null)
            {
                string selectValue = comb_2.SelectedValue.ToString();

                IconClassModel model = comb_2.SelectedItem as IconClassModel;
                ObmetiaBackstageSelectHelper obmetiaBackstageSelectHelper = new ObmetiaBackstageSelectHelper();
                List<IconClassModel> imgList = obmetiaBackstageSelectHelper.GetIcon(model.MaterialGroupId, Global.printerInfoModel.checkPrinterNum);
                if (imgList != null)
                {
                    DataContext = new MainViewModel(imgList);
                }
            }
        }



        /// <summary>
        /// Turns a JSON array of objects into icon models by matching property names. Unknown
        /// properties are ignored and missing ones keep their defaults. A null or empty string
        /// gives null, while "[]" gives an empty list. For example, [{"materialId":"7","extra":1}]
        /// yields one model with materialId "7" and every other field unset.
        /// </summary>
        private List<IconClassModel> GetIcon(string json)
        {
            List<IconClassModel> list = new List<IconClassModel>();
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            JArray jArray = JArray.Parse(json);
            foreach (JObject jobj in jArray)
            {
                IconClassModel iconClassModel = new IconClassModel();
                foreach (JProperty jp in jobj.Properties())
                {
                    switch (jp.Name)
                    {
                        case "materialId":
                            // Trim removes any double quotes left at either end of the value's
                            // text.
                            iconClassModel.materialId = jp.Value.ToString().Trim('\"');
                            break;
                        case "materialName":
                            iconClassModel.materialName = jp.Value.ToString().Trim('\"');
                            break;
                        case "materialStatus":
                            iconClassModel.materialStatus = jp.Value.ToString().Trim('\"');
                            break;
                        case "materialUrl":
                            iconClassModel.materialUrl = jp.Value.ToString().Trim('\"');
                            break;
                        case "materialGroupId":
                            iconClassModel.MaterialGroupId = jp.Value.ToString().Trim('\"');
                            break;
                        case "materialGroupName":
                            iconClassModel.MaterialGroupName = jp.Value.ToString().Trim('\"');
                            break;
                        case "materialType":
                            iconClassModel.MaterialType = jp.Value.ToString().Trim('\"');
                            break;
                    }
                }
                list.Add(iconClassModel);

            }
            return list;
        }

        /// <summary>
        /// Clearing a numeric field sets its Value to null; the previous number is restored so the
        /// field never stays empty.
        /// </summary>
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.DoubleUpDown numUpDown = sender as Xceed.Wpf.Toolkit.DoubleUpDown;
            if (numUpDown != null)
            {
                if (!numUpDown.Value.HasValue)
                {
                    numUpDown.Value = (double)e.OldValue;
                }
            }
        }

        /// <summary>
        /// Finds the Image inside the selected item's data template so that list selection sets the
        /// same image field as the grid click handlers.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //First we grab the selected item
            var selected = listBox1.SelectedItem;
            if (listBox1.SelectedItem != null)
            {
                selectIndex = listBox1.SelectedIndex;
                //This line will attempt to get the ListBoxItem for the selected item
                var item = (ListBoxItem)listBox1.ItemContainerGenerator.ContainerFromItem(listBox1.SelectedItem);
                //Here we search for the DataTemplate that we have defined for the ListBoxItems
                var presenter = this.SearchVisualTree<ContentPresenter>(item);
                if (presenter != null)
                {
                    var contentTemplate = presenter.ContentTemplate;
                    //Here we use the ContentTemplate to find the image of the selected item
                    image = contentTemplate.FindName("img_1", presenter) as Image;
                }
            }
        }
        //This function searches the visual tree of the specified element
        private T SearchVisualTree<T>(DependencyObject targetElement) where T : DependencyObject
        {
            if (targetElement == null)
                return null;
            // An element with no visual children ends this branch of the search.
            var count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(targetElement);
            if (count == 0)
                return null;
            // Depth-first search: each child is tested before its own children are searched, so
            // the first match in that order is returned. For example, with children A (holding a
            // ContentPresenter P) and B (itself a ContentPresenter), A's subtree is searched first
            // and P is returned, not B.
            for (int i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(targetElement, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    var result = SearchVisualTree<T>(child);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }
    }
}
