/*
 * Starts the editor when this window loads: MainWindow is created, made
 * Application.Current.MainWindow and shown before this window closes itself.
 */
using System.Windows;

namespace RenviRo
{
    /// <summary>
    /// LoadWindow.xaml 的交互逻辑：程序启动窗口，打开主窗口后关闭
    /// </summary>
    public partial class LoadWindow : Window
    {
        public LoadWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();
            Close();
        }
    }
}
