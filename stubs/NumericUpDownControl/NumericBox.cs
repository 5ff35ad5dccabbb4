// Stand-in for the NumericUpDownControl library, which no package registry serves: the whole-number
// box with up/down buttons that InsertTableWindow and PrinterWindow use (counts: it starts at 1 and goes no lower).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NumericUpDownControl
{
    public class NumericBox : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(NumericBox),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericBox)d).textBox.Text = e.NewValue.ToString(),
                (d, value) => System.Math.Max(1, (int)value)));

        private readonly TextBox textBox = new TextBox { Text = "1", VerticalContentAlignment = VerticalAlignment.Center };

        public NumericBox()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRowSpan(textBox, 2);
            grid.Children.Add(textBox);
            for (int row = 0; row < 2; row++)
            {
                int step = row == 0 ? 1 : -1;
                RepeatButton button = new RepeatButton { Content = row == 0 ? "▲" : "▼", FontSize = 6, Focusable = false };
                button.Click += (s, e) => Value += step;
                Grid.SetColumn(button, 1);
                Grid.SetRow(button, row);
                grid.Children.Add(button);
            }
            Content = grid;
            textBox.LostFocus += (s, e) => CommitText();
            textBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Up) Value++;
                else if (e.Key == Key.Down) Value--;
                else if (e.Key == Key.Enter) CommitText();
            };
        }

        public int Value { get { return (int)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        private void CommitText()
        {
            int parsed;
            if (int.TryParse(textBox.Text.Trim(), out parsed))
                Value = parsed;
            textBox.Text = Value.ToString();
        }
    }
}
