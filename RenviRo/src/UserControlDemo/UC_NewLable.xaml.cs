/*
 * Lets the user pick a printer and a label template, then tells the host what to do next: create a
 * blank label, open a .lbl file, start from a template, or close the menu. LoadUc first reconciles
 * the printer list cached at Global.PrinterTypePath with the devices found by CheckOuterPrinter
 * and SetPrinterType, leaving the result in printList. SetPrinter then fills cb_LocalPrint on the
 * UI thread. Choosing a printer records it in Global.printerInfoModel and rebuilds the template
 * categories from the local Template\Label folder plus the web categories for that printer;
 * clicking a category fills wp_demo with template tiles. Each final choice sets
 * newLableModel.CreateType and raises TransfEvent.
 */
using Newtonsoft.Json.Linq;
using RenviRo.Tools;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using ZXing.QrCode.Internal;

namespace RenviRo.UserControlDemo
{
    /// <summary>
    /// UC_NewLable.xaml 的交互逻辑
    /// </summary>
    public partial class UC_NewLable : UserControl
    {
        /// <summary>
        /// Handlers receive the shared model, whose CreateType tells them the choice: "0" close,
        /// "1" new blank label, "2" open a chosen file, "4" start from a template tile (FilePath is
        /// then a local path or a web MaterialUrl).
        /// </summary>
        public delegate void TransfDelegate(NewLableModel newLableModel);
        //声明事件
        public event TransfDelegate TransfEvent;

        //新建lable的model
        private NewLableModel newLableModel;

        //标签模版总类别
        private List<LableTemplateModel> lableList = null;

        /// <summary>
        /// Id of the directory getPath is scanning; getPath assigns it before recursing, and files
        /// take whatever value it holds when their directory is read, so it carries over between
        /// calls.
        /// </summary>
        private string parentId = "";

        //当前窗口高度
        private double mHeight = 0;

        /// <summary>
        /// Printer list produced by CheckOuterPrinter and SetPrinterType and read by SetPrinter; it
        /// stays null until one of them assigns it.
        /// </summary>
        private List<ProductModel> printList = null;

        /// <summary>
        /// With this constructor newLableModel stays null until a click handler creates it, and
        /// mHeight stays 0.
        /// </summary>
        public UC_NewLable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UC_NewLable(NewLableModel _newLableModel)
        {
            InitializeComponent();
            // Marks "New" as the active menu entry with the same grey that the other menu handlers
            // use for the clicked button.
            btn_New.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e1e1e3"));
            newLableModel = _newLableModel;
            // Kept for SetLableType, which divides it by the 50-pixel category button height.
            mHeight = newLableModel.WHeight;
        }

        /// <summary>
        /// Rebuilds the printer picker: device checks and cache file work run inside
        /// lw_demo.DoWorkAndShow, and only the control updates are marshalled to the UI thread
        /// through Dispatcher.Invoke.
        /// </summary>
        public void LoadUc()
        {
            lw_demo.DoWorkAndShow(() =>
            {
                // Runs before SetPrinterType because SetPrinterType reads the cache file that
                // CheckOuterPrinter may just have rewritten, and its assignment to printList is
                // the one that lasts.
                CheckOuterPrinter();

                //设置打印机列表，从当地缓存文件中获取
                SetPrinterType();

                //设置打印机按钮显示
                this.Dispatcher.Invoke(() =>
                {
                    // The timing is only written to the console; it does not affect the result.
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    SetPrinter();
                    stopwatch.Stop();
                    TimeSpan time2 = stopwatch.Elapsed;////获取当前实例测量得出的总运行时间（以毫秒为单位）
                    double Seconds2 = time2.TotalMilliseconds;
                    Console.WriteLine("time2：" + Seconds2);

                    // Without any printer entry, both "create" and "close" stay disabled, so no
                    // label can be started against an unknown printer.
                    if (cb_LocalPrint.Items.Count <= 0)
                    {
                        btn_CreateLable.IsEnabled = false;
                        btn_Close.IsEnabled = false;
                    }
                    else
                    {
                        btn_CreateLable.IsEnabled = true;
                        btn_Close.IsEnabled = true;
                    }
                });
            });
        }

        /// <summary>
        /// 查看M3打印机是否连接
        /// </summary>
        private void CheckM3()
        {
            // Asks M3Helper for the connected product name and syncs the cache file with it. A
            // reply of exactly "QY-M3" adds a "YCN-M3" entry if none exists; any other reply,
            // including null or blank, removes an existing "YCN-M3" entry. printList is updated
            // only when the file is rewritten.
            M3Helper m3Helper = new M3Helper();
            string productName = m3Helper.CheckM3();
            PrinterTypeSetHelper setHelper = new PrinterTypeSetHelper();
            List<ProductModel> lstModel = setHelper.StreamReaderFile(Global.PrinterTypePath);

            //连接后根据返回内容配置实体
            if (!string.IsNullOrWhiteSpace(productName) && productName.Equals("QY-M3"))
            {
                // Product number under which the M3 is stored in the cache, distinct from the
                // "QY-M3" name the device reports.
                string m3ProductNum = "YCN-M3";
                ProductModel model = lstModel.Find(o => o.productNum == m3ProductNum);
                if (model == null)
                {
                    ProductModel productModel = new ProductModel()
                    {
                        productName = productName,
                        productNum = m3ProductNum,
                        supportHeatSensitive = true
                    };

                    lstModel.Add(productModel);

                    setHelper.StreamWriterFile(lstModel);
                    printList = lstModel;
                }
            }
            else
            {
                //没有连接，清空M3配置项
                string m3ProductNum = "YCN-M3";
                ProductModel model = lstModel.Find(o => o.productNum == m3ProductNum);
                if (model != null)
                {
                    lstModel.Remove(model);
                    setHelper.StreamWriterFile(lstModel);
                    printList = lstModel;
                }
            }
        }

        /// <summary>
        /// 查看外接打印机是否连接
        /// </summary>
        private void CheckOuterPrinter()
        {
            // A null device list leaves both the cache file and printList untouched; a non-null
            // one both adds and removes entries.
            OuterachDriveHelper outerachDriveHelper = new OuterachDriveHelper();
            List<string> productList = outerachDriveHelper.GetOuterachDrive();
            if (productList != null)
            {
                PrinterTypeSetHelper setHelper = new PrinterTypeSetHelper();
                List<ProductModel> lstModel = setHelper.StreamReaderFile(Global.PrinterTypePath);
                foreach (var item in productList)
                {
                    // Only three reported names are recognised, each mapped to a cache product
                    // number: "QY-M3" to "YCN-M3", "QY-M210" to "YCN-M210", "QY-D68" to "YCN-D68";
                    // other names are ignored.
                    if (!string.IsNullOrEmpty(item) && (item.Equals("QY-M3") || item.Equals("QY-M210") || item.Equals("QY-D68")))
                    {
                        string ProductNum = "";
                        if (item.Equals("QY-M3"))
                        {
                            ProductNum = "YCN-M3";
                        }
                        else if (item.Equals("QY-M210"))
                        {
                            ProductNum = "YCN-M210";
                        }
                        else if (item.Equals("QY-D68"))
                        {
                            ProductNum = "YCN-D68";
                        }

                        // Only absent product numbers are added, with supportHeatSensitive set,
                        // and the file is rewritten after each addition; an entry already cached
                        // keeps its fields.
                        ProductModel model = lstModel.Find(o => o.productNum == ProductNum);
                        if (model == null)
                        {
                            ProductModel productModel = new ProductModel()
                            {
                                productName = item,
                                productNum = ProductNum,
                                supportHeatSensitive = true
                            };

                            lstModel.Add(productModel);

                            setHelper.StreamWriterFile(lstModel);
                            printList = lstModel;
                        }
                    }
                }
                // Collects the product numbers of recognised printers that are not connected now.
                // Example: productList ["QY-M210"] gives deleteList ["YCN-M3", "YCN-D68"], so only
                // the M210 entry survives among the three.
                List<string> deleteList = new List<string>();
                if (productList.Contains("QY-M3") == false)
                {
                    deleteList.Add("YCN-M3");
                }
                if (productList.Contains("QY-M210") == false)
                {
                    deleteList.Add("YCN-M210");
                }
                if (productList.Contains("QY-D68") == false)
                {
                    deleteList.Add("YCN-D68");
                }
                // deleteList is always a new list here, so this block always runs and the file is
                // rewritten even when nothing was removed.
                if (deleteList != null)
                {
                    foreach (var deleteName in deleteList)
                    {
                        ProductModel model = lstModel.Find(o => o.productNum == deleteName);
                        if (model != null)
                        {
                            lstModel.Remove(model);
                            // printList changes only when an entry was added or removed; otherwise
                            // it keeps whatever it held before.
                            printList = lstModel;
                        }
                    }
                    setHelper.StreamWriterFile(lstModel);
                }
            }
        }

        /// <summary>
        /// 设置打印机类型
        /// </summary>
        private void SetPrinterType()
        {
            // Builds on the cached list: new serial-port printers are added from the backstage
            // catalogue, and icon URLs are refreshed from it.
            List<ProductModel> lstModelNew = new List<ProductModel>();
            //从设备管理器中获取连接计算机的打印机

            SerialPortHelper serialPortHelper = new SerialPortHelper();
            List<string> productNumList = null;
            // The serial-port scan runs only on the first load per process because the flag is
            // cleared right away; later loads leave productNumList null and just read the cache.
            if (Global.isFirstLoad)
            {
                productNumList = serialPortHelper.GetProductNumBySerialPort();
                Global.isFirstLoad = false;
            }

            //从本地缓存文件中获取打印机列表信息

            PrinterTypeSetHelper setHelper = new PrinterTypeSetHelper();
            List<ProductModel> lstModel = setHelper.StreamReaderFile(Global.PrinterTypePath);

            // The backstage catalogue is requested only when the scan found product numbers, so
            // later loads make no network call here and the cache is not rewritten.
            if (productNumList != null && productNumList.Count > 0)
            {
                //获取打印机列表
                ObmetiaBackstageSelectHelper selectHelper = new ObmetiaBackstageSelectHelper();
                List<ProductModel> lstProductModel = selectHelper.GetProductList();

                //如果以前已经连接过打印机，则保留图片地址、公司名称等信息
                if (productNumList.Count > 0)
                {
                    foreach (var item in productNumList)
                    {
                        // A number already cached keeps its stored entry with its name, icon and
                        // flags. A new number is copied from the catalogue, and a number unknown
                        // to the catalogue is dropped.
                        ProductModel model = lstModel.Find(o => o.productNum == item);
                        if (model == null)
                        {
                            ProductModel newModel = lstProductModel.Find(o => o.productNum == item);
                            if (newModel != null)
                            {
                                lstModelNew.Add(newModel);
                            }
                        }
                    }
                    // New entries go after the cached ones, so the order of existing printers in
                    // the combo box is stable between loads.
                    lstModel.AddRange(lstModelNew);
                }

                // Every cached entry, old or new, takes the catalogue's current productIconUrl
                // when the catalogue lists its number.
                foreach (var model in lstModel)
                {
                    ProductModel newModel = lstProductModel.Find(o => o.productNum == model.productNum);
                    if (newModel != null)
                    {
                        model.productIconUrl = newModel.productIconUrl;
                    }
                }

                setHelper.StreamWriterFile(lstModel);
            }

            // Always replaces printList with the cache list read above, plus any additions,
            // overriding the value CheckOuterPrinter may have set.
            printList = lstModel;
        }

        /// <summary>
        /// 获取标签模板并设置标签模板栏
        /// </summary>
        private void SetLableGroup()
        {
            // Reset first because getPath appends into this field and returns the same list
            // object. The web categories added below therefore also end up in lableList, beside
            // the local folders and files.
            lableList = new List<LableTemplateModel>();
            wp_lableType.Children.Clear();
            //本地模版类别
            string path = System.AppDomain.CurrentDomain.BaseDirectory + "Template\\Label";
            List<LableTemplateModel> lableLists = getPath(path);

            //添加网络标签类别
            ObmetiaBackstageSelectHelper obmetiaBackstageSelectHelper = new ObmetiaBackstageSelectHelper();
            // Web categories depend on the currently selected printer number, which is why a
            // printer change rebuilds this panel.
            List<LableTemplateModel> webLableList = obmetiaBackstageSelectHelper.GetWebLable(Global.printerInfoModel.checkPrinterNum);
            Console.WriteLine("标签类别数：" + webLableList.Count);
            lableLists.AddRange(webLableList);

            SetLableType(lableLists);

            // Old template tiles are cleared; none are shown again until a category is clicked.
            wp_demo.Children.Clear();
        }

        /// <summary>
        /// 设置打印机信息
        /// </summary>
        private void SetPrinter()
        {
            //从本地数据中获取打印机
            if (printList != null && printList.Count > 0)
            {
                // Items are appended, so the combo box order matches printList as long as it was
                // empty before this call.
                foreach (var item in printList)
                {
                    ComboBoxItem cbi = new ComboBoxItem();
                    cb_LocalPrint.Items.Add(cbi);

                    StackPanel stackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
                    cbi.Content = stackPanel;

                    // The icon is looked up by product name in the PTI folder beside the
                    // executable; a missing file falls back to the packed Printing.png resource.
                    string imgPath = System.AppDomain.CurrentDomain.BaseDirectory + "PTI/" + item.productName + ".png";
                    BitmapImage cbImg = null;
                    if (!File.Exists(imgPath))
                    {
                        imgPath = "pack://application:,,,/Image/Printing.png";
                        cbImg = new BitmapImage();
                        cbImg.BeginInit();
                        cbImg.UriSource = new Uri(imgPath);
                        cbImg.EndInit();
                    }
                    else
                    {
                        byte[] file = File.ReadAllBytes(imgPath);
                        cbImg = ImageHelper.BytesToBitmapImage(file, false, false);
                    }
                    Image image = new Image()
                    {
                        Width = 20,
                        Height = 20,
                        Source = cbImg,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 0, 0)
                    };
                    stackPanel.Children.Add(image);
                    // The Tag joins the product number and the flag with '&', for example
                    // "YCN-M3&True"; the selection handler splits it back into these two parts.
                    TextBlock textBlock = new TextBlock()
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                        Text = item.productName,
                        Margin = new Thickness(5, 0, 0, 0),
                        Tag = item.productNum + "&" + item.supportHeatSensitive.ToString()
                    };
                    stackPanel.Children.Add(textBlock);
                    // Lets the dispatcher process pending rendering so each printer appears as it
                    // is added.
                    DoEvents();
                }
            }


            // This restores the printer picked last time, found by its name (the stored index may
            // come from another list), and a printer no longer listed falls back to the first.
            // Setting SelectedIndex raises SelectionChanged, which loads the template categories
            // for that printer.
            int printerIndex = printList == null ? -1 : printList.FindIndex(o => o.productName == Global.printerInfoModel.checkPrinterName);
            if (printerIndex >= 0)
            {
                cb_LocalPrint.SelectedIndex = printerIndex;
            }
            else
            {
                cb_LocalPrint.SelectedIndex = 0;
            }
        }

        #region 按键事件
        /// <summary>
        /// Runs on every change of the printer selection, including the one SetPrinter triggers,
        /// and ends by rebuilding the category panel.
        /// </summary>
        private void cb_LocalPrint_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null when the selection is cleared, and nothing is updated then.
            if (cb_LocalPrint.SelectedValue != null)
            {
                this.Dispatcher.Invoke(() =>
                {
                    ComboBoxItem cbi = cb_LocalPrint.SelectedValue as ComboBoxItem;
                    if (cbi != null)
                    {
                        StackPanel sta = cbi.Content as StackPanel;
                        if (sta != null)
                        {
                            foreach (FrameworkElement fe in sta.Children)
                            {
                                if (fe is TextBlock)
                                {
                                    TextBlock tb = fe as TextBlock;

                                    // Name and index are kept globally so that SetPrinter can
                                    // restore this choice the next time the control loads.
                                    Global.printerInfoModel.checkPrinterName = tb.Text;
                                    Global.printerInfoModel.checkPrinterIndex = cb_LocalPrint.SelectedIndex;

                                    //设置二维码相关内容
                                    string[] typeInfo = tb.Tag.ToString().Split('&');
                                    bool isNewModle = false;
                                    // The firmware check runs only when the product number differs
                                    // from the previous one, so reselecting the same model does
                                    // not repeat it.
                                    if (typeInfo[0] != Global.printerInfoModel.checkPrinterNum)
                                    {
                                        isNewModle = true;
                                    }
                                    Global.printerInfoModel.checkPrinterNum = typeInfo[0];
                                    if (isNewModle)
                                    {
                                        //进入版本检测函数
                                        CheckPrinterVersion();
                                    }
                                    // Compared in lower case because bool.ToString() writes "True"
                                    // or "False".
                                    Global.printerInfoModel.supportHeatSensitive = typeInfo[1].ToLower() == "true" ? true : false;
                                }
                            }
                        }
                    }
                    DoEvents();
                });

                //改变当前型号会影响标签模版的渲染
                SetLableGroup();
            }
        }

        /// <summary>
        /// 检测打印机硬件版本
        /// </summary>
        private void CheckPrinterVersion()
        {
            //先获取打印机在计算机中的串口号和机器id
            SerialPortHelper helper = new SerialPortHelper();

            // Only the "M002" model has its firmware checked; any other product number returns
            // before the serial port is touched.
            if (Global.printerInfoModel.checkPrinterNum != "M002")
            {
                return;
            }
            // info[0] is the serial-number string read from the port and info[1] the COM port
            // name; both are stored globally before any trimming.
            string[] info = helper.CheckSerialPort(Global.printerInfoModel.checkPrinterNum);
            Global.printerInfoModel.checkPrinterSN = info[0];
            Global.printerInfoModel.comNumber = info[1];
            // For a 17-character or longer string, 15 characters starting at index 2 are kept; a
            // 17-character value loses its first two characters and nothing at the end.
            if (info[0].Length >= 17)
                Global.printerInfoModel.checkPrinterSN = info[0].Substring(2, 15);

            //获取计算机固件
            if (!string.IsNullOrWhiteSpace(Global.printerInfoModel.comNumber))
            {
                // The firmware is read only when a COM port was found; the serial number and
                // firmware are sent to the backstage, and an IsUpdate reply opens a modal update
                // window owned by the hosting window.
                string firmware = helper.GetVersion(Global.printerInfoModel.comNumber);

                //访问接口
                //如果与接口数据有区别则提示更新
                ObmetiaBackstageSelectHelper obmetiaHelper = new ObmetiaBackstageSelectHelper();
                FirmwareVersionModel firmwareModel = obmetiaHelper.GetFirmwareInfo(Global.printerInfoModel.checkPrinterSN, firmware);

                if (firmwareModel != null && firmwareModel.IsUpdate)
                {
                    Window window = Window.GetWindow(this);
                    UpdateFirmwareWindow updateFirmwareWindow = new UpdateFirmwareWindow(firmwareModel) { Owner = window, ShowInTaskbar = false };
                    updateFirmwareWindow.TransfEvent += UpdateFirmwareWindow_TransfEvent;
                    updateFirmwareWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The update window's result is received here, and nothing is done with it.
        /// </summary>
        private void UpdateFirmwareWindow_TransfEvent(bool isUpdate)
        {
        }

        /// <summary>
        /// 设置第一个模板类别显示内容
        /// </summary>
        private void SetFirstLabelType()
        {
            // Takes the Tag of the first button in the category panel and shows the templates
            // whose ParentId equals it; with no buttons lableId stays empty and nothing is loaded.
            string lableId = "";
            foreach (FrameworkElement fe in wp_lableType.Children)
            {
                if (fe is Button)
                {
                    Button btn = fe as Button;
                    if (btn != null)
                    {
                        lableId = btn.Tag.ToString();
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(lableId))
            {
                List<LableTemplateModel> lableDemoList = lableList.FindAll(o => o.ParentId == lableId);
                LoadLabelDemo(lableDemoList);
            }
        }
        #endregion

        /// <summary>
        /// 获取标签文件类别和类别下的标签文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private List<LableTemplateModel> getPath(string path)
        {
            // Walks the folder tree depth first: files of the current folder become Level 1
            // entries under parentId, then each subfolder is scanned before its own Level 0 entry,
            // with ParentId "0", is added. Example: Label\A\x.lbl gives x.lbl with ParentId = A's
            // Guid and then A with Level 0.
            DirectoryInfo root = new DirectoryInfo(path);
            FileInfo[] files = root.GetFiles("*.lbl");
            DirectoryInfo[] dirs = root.GetDirectories();

            foreach (FileInfo file in files)
            {
                // Ids are new Guids on every scan, so category and template ids differ each time
                // SetLableGroup runs and must not be stored across rebuilds.
                string g = Guid.NewGuid().ToString();
                LableTemplateModel lableTemplateModel = new LableTemplateModel()
                {
                    LableId = g,
                    LableName = file.Name,
                    Path = file.FullName,
                    ParentId = parentId,
                    Level = 1,
                    LableSpec = ""
                };
                lableList.Add(lableTemplateModel);
            }
            foreach (DirectoryInfo dir in dirs)
            {
                string dirId = Guid.NewGuid().ToString();
                // Set before recursing so the subfolder's files link to this directory; after
                // deeper recursion it holds the id of the last folder visited.
                parentId = dirId;
                getPath(dir.FullName);
                LableTemplateModel lableTemplateModel = new LableTemplateModel()
                {
                    LableId = dirId,
                    LableName = dir.Name,
                    Path = dir.FullName,
                    ParentId = "0",
                    Level = 0,
                    LableSpec = ""
                };
                // The directory entry is added after its contents, so lableList lists templates
                // before their category.
                lableList.Add(lableTemplateModel);
            }
            // Returns the shared field rather than a new list; callers that add to the result also
            // add to lableList.
            return lableList;
        }

        /// <summary>
        /// 设置标签类别
        /// </summary>
        /// <param name="lableList"></param>
        private void SetLableType(List<LableTemplateModel> lableList)
        {
            // Rows of 50-pixel buttons that fit the window height, for example 600 / 50 = 12. Both
            // branches below use width 210, so the count does not change the layout.
            double num = mHeight / 50;
            if (lableList != null && lableList.Count > 0)
            {
                // Only Level 0 entries become category buttons; Level 1 entries are the templates
                // shown after a click.
                List<LableTemplateModel> list = lableList.FindAll(o => o.Level == 0);

                if (list != null && list.Count > 0)
                {
                    double width = 0;
                    if (list.Count > Convert.ToInt32(num))
                    {
                        width = 210;
                    }
                    else
                    {
                        width = 210;
                    }
                    foreach (LableTemplateModel lableType in list)
                    {
                        // The 1 ms pause keeps the timestamp-based button names, precise to a
                        // ten-thousandth of a second, from repeating within one loop.
                        Thread.Sleep(1);
                        string name = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                        Button btn = new Button()
                        {
                            Name = "btn_" + name,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top,
                            Margin = new Thickness(0),
                            Width = width,
                            Height = 50,
                            Tag = lableType.LableId
                        };
                        //网络标签类别的tag需要修改
                        if (lableType.LableSpec.Contains("web"))
                        {
                            // The "web_" prefix lets btn_LableType_Click tell web categories from
                            // local ones and strip the prefix to get the id. Local entries set
                            // LableSpec to "", so Contains is safe for them.
                            btn.Tag = "web_" + lableType.LableId;
                        }

                        btn.Click += new RoutedEventHandler(btn_LableType_Click);

                        Style style = (Style)this.FindResource("mianButton5");
                        btn.Style = style;
                        wp_lableType.Children.Add(btn);

                        StackPanel stackPanelType = new StackPanel()
                        {
                            Height = 50,
                            Width = width
                        };

                        // Small marker square before the name: grey for local categories, blue for
                        // web ones.
                        Grid grid = new Grid()
                        {
                            Margin = new Thickness(20),
                            Height = 10,
                            Width = 10,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top,
                            Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#aaaab1"))
                        };
                        if (lableType.LableSpec.Contains("web"))
                        {
                            grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0874b2"));
                        }
                        stackPanelType.Children.Add(grid);
                        // The negative top margin pulls the name up beside the marker inside the
                        // vertical StackPanel.
                        TextBlock textBlockType = new TextBlock()
                        {
                            FontSize = 16,
                            Text = lableType.LableName,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(50, -50, 0, 0)
                        };
                        stackPanelType.Children.Add(textBlockType);
                        btn.Content = stackPanelType;
                        DoEvents();
                    }
                }

            }
        }

        /// <summary>
        /// Highlights the clicked category and fills wp_demo with its templates, from the backstage
        /// for "web_" tags and from lableList for local ones.
        /// </summary>
        private void btn_LableType_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                Button btn = sender as Button;
                if (btn != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // All category buttons are reset to transparent before the clicked one is
                        // coloured, so exactly one shows as selected.
                        SetLableTypeBackground();
                        btn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a0d4ff"));
                        wp_demo.Children.Clear();
                    });

                    if (btn.Tag.ToString().Contains("web"))
                    {
                        // For a tag such as "web_123" the split gives ["web", "123"], and "123" is
                        // sent with the current printer number.
                        string[] lableInfo = btn.Tag.ToString().Split('_');
                        string lableId = lableInfo[1];
                        ObmetiaBackstageSelectHelper obmetiaBackstageSelectHelper = new ObmetiaBackstageSelectHelper();
                        List<WebLableTemplateModel> list = obmetiaBackstageSelectHelper.GetWebLableDetail(lableId, Global.printerInfoModel.checkPrinterNum);
                        if (list != null)
                        {
                            Console.WriteLine("web count:" + list.Count);
                        }
                        LoadWebLabelDemo(list);
                    }
                    else
                    {
                        // A local category's tag is its Guid, which equals the ParentId of the
                        // template files found in its folder.
                        string id = btn.Tag.ToString();
                        List<LableTemplateModel> lableDemoList = lableList.FindAll(o => o.ParentId == id);
                        LoadLabelDemo(lableDemoList);
                    }
                }

                // Forces a collection after the tiles and their images are built; the elapsed time
                // is only logged.
                System.GC.Collect();

                stopwatch.Stop();
                TimeSpan time2 = stopwatch.Elapsed;////获取当前实例测量得出的总运行时间（以毫秒为单位）
                double Seconds2 = time2.TotalMilliseconds;
                Console.WriteLine("time：" + Seconds2);
            }
        }

        /// <summary>
        /// 设置标签类别选择样式
        /// </summary>
        private void SetLableTypeBackground()
        {
            // Only Button children are reset; other elements in the panel keep their background.
            foreach (FrameworkElement fe in wp_lableType.Children)
            {
                Button btn = fe as Button;
                if (btn != null)
                {
                    btn.Background = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// One tile per template. Tag holds the file path, which btn_LabelDemo_Click passes on as
        /// FilePath, and the preview comes from the screenshot stored in the file.
        /// </summary>
        private void LoadLabelDemo(List<LableTemplateModel> list)
        {
            if (list != null && list.Count > 0)
            {
                foreach (LableTemplateModel lable in list)
                {
                    Button btn = new Button()
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(4, 8, 0, 0),
                        Width = 296,
                        Height = 120,
                        Tag = lable.Path
                    };
                    Style style = (Style)this.FindResource("mianButton10");
                    btn.Style = style;
                    btn.Click += new RoutedEventHandler(btn_LabelDemo_Click);
                    wp_demo.Children.Add(btn);

                    StackPanel stackPanel = new StackPanel()
                    {
                        Width = 296,
                        Height = 120
                    };
                    btn.Content = stackPanel;

                    Image image = new Image()
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        Height = 85,
                        Width = 296,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Stretch = Stretch.Uniform
                    };
                    // A template without a path, or whose screenshot cannot be read, shows an
                    // empty image area.
                    if (!string.IsNullOrEmpty(lable.Path))
                    {
                        BitmapImage bitmapImage = GetBitmapImage(lable.Path);
                        image.Source = bitmapImage;
                    }
                    stackPanel.Children.Add(image);
                    TextBlock textBlock = new TextBlock()
                    {
                        Margin = new Thickness(0),
                        Text = lable.LableName,
                        FontSize = 18,
                        HorizontalAlignment = HorizontalAlignment.Center
                    };
                    stackPanel.Children.Add(textBlock);
                    DoEvents();
                }
            }
        }

        /// <summary>
        /// 将标签二进制文件转化为Bitmap
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private System.Drawing.Bitmap GetBitmap(string fileName)
        {
            // Reads the label file, base64-encodes its bytes, and has dataHelper.Decode turn that
            // into a JSON string. It then reads the "data" value, parses it as an object and turns
            // its "screenshot" string into a Bitmap; an empty JSON string or screenshot gives
            // null.
            StringAndBinaryHelper dataHelper = new StringAndBinaryHelper();
            byte[] lableBytes = dataHelper.File2Bytes(fileName);
            //byte 转化为字符串
            string base64String = Convert.ToBase64String(lableBytes);
            var jsonString = dataHelper.Decode(base64String);
            if (!String.IsNullOrEmpty(jsonString))
            {
                JsonPageModel modelJson = new JsonPageModel();
                JObject jo = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonString);
                string fevertext = JsonHelper.GetFirstJsonValue(jo, new string[] { "data" });
                JObject jsonObj = JObject.Parse(fevertext);
                modelJson.Screenshot = jsonObj.Property("screenshot").Value.ToString().Trim('"');
                if (!String.IsNullOrEmpty(modelJson.Screenshot))
                {
                    //从数据库中获取图片base64，生成图片
                    System.Drawing.Bitmap bitmap = dataHelper.base64ToImage(modelJson.Screenshot);

                    return bitmap;
                }
                else
                    return null;
            }
            else
            {
                return null;
            }
        }

        private BitmapImage GetBitmapImage(string fileName)
        {
            // Same reading chain as GetBitmap, but it returns a WPF BitmapImage and catches
            // decoding errors of the image data only; JSON and file errors before the try are not
            // caught here.
            StringAndBinaryHelper dataHelper = new StringAndBinaryHelper();
            byte[] lableBytes = dataHelper.File2Bytes(fileName);
            //byte 转化为字符串
            string base64String = Convert.ToBase64String(lableBytes);
            var jsonString = dataHelper.Decode(base64String);
            if (!String.IsNullOrEmpty(jsonString))
            {
                JsonPageModel modelJson = new JsonPageModel();
                JObject jo = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonString);
                string fevertext = JsonHelper.GetFirstJsonValue(jo, new string[] { "data" });
                JObject jsonObj = JObject.Parse(fevertext);
                modelJson.Screenshot = jsonObj.Property("screenshot").Value.ToString().Trim('"');
                if (!String.IsNullOrEmpty(modelJson.Screenshot))
                {
                    // Keeps the text after the first comma to drop a data-URI header, e.g.
                    // "data:image/png;base64,iVBOR" becomes "iVBOR". Without a comma IndexOf gives
                    // -1, so the whole string is kept.
                    string base64String2 = modelJson.Screenshot.Substring(modelJson.Screenshot.IndexOf(",") + 1);

                    // Invalid base64 or image bytes return null, which leaves the tile without a
                    // preview.
                    try
                    {
                        var str = base64String2;
                        byte[] arr = Convert.FromBase64String(str);
                        BitmapImage bitmap = null;
                        bitmap = ImageHelper.BytesToBitmapImage(arr, false, false);

                        return bitmap;

                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                    return null;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Shared by local and web tiles: the TextBlock text becomes lableName, and the Tag, a
        /// local path or a web MaterialUrl, becomes FilePath with CreateType "4".
        /// </summary>
        private void btn_LabelDemo_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                if (newLableModel == null)
                {
                    newLableModel = new NewLableModel();
                }
                StackPanel sta = btn.Content as StackPanel;
                if (sta != null)
                {
                    foreach (FrameworkElement fe in sta.Children)
                    {
                        if (fe is TextBlock)
                        {
                            TextBlock tb = fe as TextBlock;
                            if (tb != null)
                            {
                                newLableModel.lableName = tb.Text;
                            }
                        }
                    }
                }
                newLableModel.CreateType = "4";
                newLableModel.FilePath = btn.Tag.ToString();
                TransfEvent(newLableModel);
            }
        }

        /// <summary>
        /// 新建标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_CreateLable_Click(object sender, RoutedEventArgs e)
        {
            // A blank label uses CreateType "1" and clears both the model's and the global
            // background image so no earlier picture is carried over.
            if (newLableModel == null)
            {
                newLableModel = new NewLableModel();
            }
            newLableModel.CreateType = "1";
            newLableModel.ImagePath = "";
            Global.backGridImagePath = "";

            // Heat-sensitive printers go through the label property dialog first, whose event
            // forwards the model; other printers pass the model straight to the host.
            if (Global.printerInfoModel.supportHeatSensitive)
            {
                LablePropertyWindow lablePropertyWindow = new LablePropertyWindow(newLableModel);
                // The owner window is found by walking Parent from this control through two Grids
                // to a Window; with any other nesting the dialog is shown without an owner.
                Grid grid = this.Parent as Grid;
                if (grid != null)
                {
                    Grid grid1 = grid.Parent as Grid;
                    if (grid1 != null)
                    {
                        Window thisWindow = grid1.Parent as Window;
                        lablePropertyWindow.Owner = thisWindow;
                    }
                }
                lablePropertyWindow.ShowInTaskbar = false;
                lablePropertyWindow.TransfEvent += LablePropertyWindow_TransfEvent;
                lablePropertyWindow.ShowDialog();
            }
            else
            {
                TransfEvent(newLableModel);
            }
        }

        /// <summary>
        /// 新建标签属性窗口事件
        /// </summary>
        /// <param name="newLableModel"></param>
        private void LablePropertyWindow_TransfEvent(NewLableModel newLableModel)
        {
            // Forwards the model the property window sends; the parameter hides the field of the
            // same name.
            TransfEvent(newLableModel);
        }

        /// <summary>
        /// 关闭菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Resets all menu buttons, then highlights "Close" and asks the host to close with
            // CreateType "0".
            SetMenuBtn();
            btn_Close.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e1e1e3"));
            tb_Close.Foreground = Brushes.Black;

            if (newLableModel == null)
            {
                newLableModel = new NewLableModel();
            }
            newLableModel.CreateType = "0";
            TransfEvent(newLableModel);
        }

        private void btn_Open_Click(object sender, RoutedEventArgs e)
        {
            SetMenuBtn();
            btn_Open.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e1e1e3"));
            tb_Open.Foreground = Brushes.Black;

            // The dialog starts on the desktop and lists only .lbl files; cancelling raises no
            // event, and a chosen file is passed on with CreateType "2".
            string desktopFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.InitialDirectory = desktopFolder;
            openFileDialog.Filter = "RenviRo文件|*.lbl";
            if (openFileDialog.ShowDialog() == true)
            {
                string filePath = openFileDialog.FileName;
                if (newLableModel == null)
                {
                    newLableModel = new NewLableModel();
                }
                newLableModel.CreateType = "2";
                newLableModel.FilePath = filePath;
                TransfEvent(newLableModel);
            }
        }

        private void SetMenuBtn()
        {
            // Gives every menu button a transparent background and, when its content is a
            // TextBlock, white text; each menu handler then recolours its own button.
            foreach (FrameworkElement fe in grid_Menu.Children)
            {
                if (fe is Button)
                {
                    Button btn = fe as Button;
                    if (btn != null)
                    {
                        btn.Background = Brushes.Transparent;
                        //设置字符颜色
                        TextBlock tb = btn.Content as TextBlock;
                        if (tb != null)
                        {
                            tb.Foreground = Brushes.White;
                        }
                    }
                }
            }
        }
        private void btn_New_Click(object sender, RoutedEventArgs e)
        {
            // Only changes the highlight; no event is raised for "New".
            SetMenuBtn();
            btn_New.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e1e1e3"));
            tb_New.Foreground = Brushes.Black;
        }

        /// <summary>
        /// Clears wp_demo itself in both branches because the search box calls it directly; an
        /// empty or null result leaves the area blank.
        /// </summary>
        private void LoadWebLabelDemo(List<WebLableTemplateModel> list)
        {
            if (list != null && list.Count > 0)
            {
                wp_demo.Children.Clear();
                foreach (WebLableTemplateModel lable in list)
                {
                    // The tile's Tag is the template's material URL, which btn_LabelDemo_Click
                    // passes on as FilePath.
                    Button btn = new Button()
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(4, 8, 0, 0),
                        Width = 296,
                        Height = 120,
                        Tag = lable.MaterialUrl
                    };
                    Style style = (Style)this.FindResource("mianButton10");
                    btn.Style = style;
                    btn.Click += new RoutedEventHandler(btn_LabelDemo_Click);
                    wp_demo.Children.Add(btn);

                    StackPanel stackPanel = new StackPanel()
                    {
                        Width = 296,
                        Height = 120
                    };

                    Image image = new Image()
                    {
                        Margin = new Thickness(0, 10, 0, 0),
                        Height = 85,
                        Width = 296,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Stretch = Stretch.Uniform
                    };
                    ImageSource source = null;
                    try
                    {
                        // Only http and https thumbnails are downloaded, synchronously on the
                        // calling thread; another scheme, an invalid or null URL, or a failed
                        // download leaves the preview empty.
                        Uri uri = new Uri(lable.MaterialThumbUrl);
                        if ("http".Equals(uri.Scheme, StringComparison.CurrentCultureIgnoreCase) || "https".Equals(uri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                        {
                            WebClient client = new WebClient();
                            byte[] bytes = client.DownloadData(uri);
                            source = ImageHelper.BytesToImageSource(bytes);
                        }
                    }
                    catch (System.Exception)
                    {
                        source = null;
                    }
                    image.Source = source;
                    // A collection is forced after each downloaded thumbnail.
                    System.GC.Collect();
                    stackPanel.Children.Add(image);
                    TextBlock textBlock = new TextBlock()
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        Text = lable.MaterialName,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        FontSize = 18
                    };
                    stackPanel.Children.Add(textBlock);
                    btn.Content = stackPanel;
                    DoEvents();
                }
            }
            else
            {
                wp_demo.Children.Clear();
            }
        }

        #region DoEvents等待界面动态加载
        /// <summary>
        /// Pushes a nested dispatcher frame that ends only when the Background-priority ExitFrames
        /// callback runs, so layout, rendering and other higher-priority queued work are processed
        /// before it returns. It uses the calling thread's dispatcher.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                                                        new DispatcherOperationCallback(ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Ends the frame pushed by DoEvents; the return value is not used.
        /// </summary>
        public object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }
        #endregion

        /// <summary>
        /// A non-empty search text is sent to the backstage with the current printer number, and
        /// the results replace the template tiles; an empty text changes nothing.
        /// </summary>
        private void uc_Select_SearchTextClick(object sender, RoutedEventArgs e)
        {
            UC_SelectTextBox uC_SelectTextBox = sender as UC_SelectTextBox;
            if (uC_SelectTextBox != null)
            {
                if (!string.IsNullOrEmpty(uC_SelectTextBox.SelectText))
                {
                    ObmetiaBackstageSelectHelper obmetiaBackstageSelectHelper = new ObmetiaBackstageSelectHelper();
                    List<WebLableTemplateModel> lstModel = obmetiaBackstageSelectHelper.GetSelectTextModel(uC_SelectTextBox.SelectText, Global.printerInfoModel.checkPrinterNum);
                    LoadWebLabelDemo(lstModel);
                }
            }
        }
    }
}
