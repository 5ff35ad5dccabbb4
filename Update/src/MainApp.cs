/*
 * Entry point that stores three optional command-line arguments in the shared StaticClass fields,
 * then starts the WPF application.
 */
using System;
using System.Windows;

namespace Update
{
    public static class StaticClass
    {
        public static string UpdateURL = "";
        public static bool IsForce = false;
        public static string NewVersion = "";
        public static string MyAppId ="{2DC3A89B-0D0F-4336-ABCC-7EB1627C0AE5}";
    }
    public class MainApp
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Arguments are taken only when exactly three are given; otherwise the defaults stay.
            if (args != null && args.Length == 3)
            {
                StaticClass.UpdateURL = args[0].Trim();
                // Any letter case of "true" sets the flag.
                StaticClass.IsForce = args[1].Trim().ToLower() == "true" ? true : false;
                StaticClass.NewVersion = args[2].Trim();
            }
            InitApp();
        }

        public static void InitApp()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
