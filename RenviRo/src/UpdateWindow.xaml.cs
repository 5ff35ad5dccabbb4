/*
 * Asks whether to install an application update described by an AppInfoModel and reports the
 * answer through TransfEvent. A forced update shows only the update-now button, and an optional
 * one shows submit and cancel. Submit raises TransfEvent(true) and closes the window.
 * Window_Closed raises TransfEvent(false) on every close, so subscribers receive true then false
 * after a submit, and only false after a cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using TorveRex;
using RenviRo;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace RenviRo
{
    public partial class UpdateWindow : Window
    {

        private bool isAgain = false;
        /// <summary>
        /// Set only by the second constructor; the parameterless one leaves it null and keeps the
        /// button visibility defined in the markup.
        /// </summary>
        AppInfoModel appInfoModel = null;

        public delegate void TransfDelegate(bool isUpdate);
        public event TransfDelegate TransfEvent;

        public UpdateWindow()
        {
            InitializeComponent();
        }
        public UpdateWindow(AppInfoModel _appInfoModel)
        {
            InitializeComponent();
            appInfoModel = _appInfoModel;
            if (appInfoModel.IsForce == true)
            {
                btn_submit.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
                btn_UpdateNow.Visibility = Visibility.Visible;
            }
            else
            {
                btn_submit.Visibility = Visibility.Visible;
                btn_cancel.Visibility = Visibility.Visible;
                btn_UpdateNow.Visibility = Visibility.Collapsed;
            }
        }



        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            TransfEvent(true);
            Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            TransfEvent(false);
            Close();
        }
    }
}
