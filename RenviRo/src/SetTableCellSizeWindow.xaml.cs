/*
 * Edits a single table cell size. The model constructor adds the model's SetCellType to the title
 * and the heading, and shows CellSize, held in pixels, as whole millimetres. Submit converts the
 * entered millimetres back to pixels and raises TransfEvent with the model before closing.
 */
using TorveRex;
using System;
using System.Windows;

namespace RenviRo
{
    /// <summary>
    /// Interaction logic for SetTableCellSizeWindow.xaml
    /// </summary>
    public partial class SetTableCellSizeWindow : Window
    {
        public SetTableCellSizeWindow()
        {
            InitializeComponent();
        }

        public delegate void TransfDelegate(SetTableCellSizeModel cellSizeModel);
        public event TransfDelegate TransfEvent;

        private SetTableCellSizeModel cellSizeModel = null;
        public SetTableCellSizeWindow(SetTableCellSizeModel _cellSizeModel)
        {
            InitializeComponent();
            cellSizeModel = _cellSizeModel;
            this.Title += cellSizeModel.SetCellType;
            tb_title.Text += cellSizeModel.SetCellType;

            var dpi = new DPI();
            // Convert.ToInt32 rounds halves to even, so 12.5 mm shows as 12 and 13.5 mm shows as
            // 14.
            txt_CellSize.Value = Convert.ToInt32(dpi.GetPxToMm(cellSizeModel.CellSize));
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // When the value prints as blank, this shows a message and returns before any model is
            // created or changed.
            if (string.IsNullOrWhiteSpace(txt_CellSize.Value.ToString()))
            {
                MessageBox.Show("请输入正确的数字");
                return;
            }


            if (cellSizeModel == null)
            {
                cellSizeModel = new SetTableCellSizeModel();
            }

            var dpi = new DPI();
            // The entered value is parsed from its text form and then converted from millimetres
            // to pixels.
            double v = dpi.GetMmToPx(double.Parse(txt_CellSize.Value.ToString()));
            cellSizeModel.CellSize = v;

            TransfEvent(cellSizeModel);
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
