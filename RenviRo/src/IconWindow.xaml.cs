/*
 * Shows the image files found under a fixed folder beneath the application's base directory in a
 * list view, and reports the one the user picks. The constructor binds the list view to LVDatas
 * first and fills the collection afterwards; because the collection is observable, rows added
 * after binding still appear. Clicking an image's grid records that image's Source as filePath,
 * and a double click also submits. Submit raises TransfEvent with the path and then closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace RenviRo
{
    /// <summary>
    /// Interaction logic for IconWindow.xaml
    /// </summary>
    public partial class IconWindow : Window
    {

        /// <summary>
        /// One list row; the loader sets Name and Pic to the same full file path.
        /// </summary>
        public class LVData
        {
            public string Name { get; set; }
            public string Pic { get; set; }
        }

        /// <summary>
        /// Shared between the binding and the loader; the list view reads it as its ItemsSource.
        /// </summary>
        ObservableCollection<LVData> LVDatas = new ObservableCollection<LVData>();

        public IconWindow()
        {
            InitializeComponent();

            BindFileManager();
            SetListViewIitemsSource();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // OnSourceInitialized runs after the native window handle is created, so the helper
            // receives a window that already has one.
            IconHelper.RemoveIcon(this);

        }

        private void SetListViewIitemsSource()
        {
            string iconstr = AppDomain.CurrentDomain.BaseDirectory + "//Data//Image//2警告";

            // Searches the folder and every subfolder, and GetFiles throws if the folder does not
            // exist. Files are gathered as .jpg, then .png, then .bmp, and that is the display
            // order.
            string[] pngfiles = System.IO.Directory.GetFiles(iconstr, "*.jpg", System.IO.SearchOption.AllDirectories);
            string[] jpgfiles = System.IO.Directory.GetFiles(iconstr, "*.png", System.IO.SearchOption.AllDirectories);
            string[] bmpfiles = System.IO.Directory.GetFiles(iconstr, "*.bmp", System.IO.SearchOption.AllDirectories);

            List<string> list = new List<string>();
            list.AddRange(pngfiles);
            list.AddRange(jpgfiles);
            list.AddRange(bmpfiles);
            foreach (var ite in list)
            {
                LVDatas.Add(new LVData() { Name = ite, Pic = ite });
            }

        }
        public void BindFileManager()
        {
            lstFileManager.ItemsSource = LVDatas;
        }

        public delegate void TransfDelegate(string _filePath);
        public event TransfDelegate TransfEvent;

        private string filePath;
        private void grid_Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the click handled stops it from bubbling up to parent elements.
            e.Handled = true;
            // The second press of a double click arrives with ClickCount 2, after the first press
            // has already set filePath; each Image child found here sets the path and submits.
            if (e.ClickCount == 2)
            {
                if (sender is System.Windows.Controls.Grid)
                {
                    System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)sender;

                    foreach (var i in grid.Children)
                    {
                        if (i is System.Windows.Controls.Image)
                        {
                            System.Windows.Controls.Image image = (System.Windows.Controls.Image)i;
                            filePath = image.Source.ToString();
                            btn_submit_Click(sender, e);
                        }
                    }
                }
            }
            // A single click only records the path, so a later press of the submit button can send
            // it.
            if (e.ClickCount == 1)
            {
                if (sender is System.Windows.Controls.Grid)
                {
                    System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)sender;
                    foreach (var i in grid.Children)
                    {
                        if (i is System.Windows.Controls.Image)
                        {
                            System.Windows.Controls.Image image = (System.Windows.Controls.Image)i;
                            filePath = image.Source.ToString();
                        }

                    }
                }
            }
        }








        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // Passes the selected path to the subscriber, then closes; filePath is still null if
            // nothing was clicked.
            TransfEvent(filePath);
            Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Close();
        }


    }


}
