// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit), which no package registry serves:
// the three numeric up/down boxes and the text properties the designer reads from a selection.
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : UpDownBase<double>
    {
        protected override double Add(double value, double? increment, int steps)
        {
            return value + (increment ?? 1d) * steps;
        }

        protected override bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }
    }

    public class IntegerUpDown : UpDownBase<int>
    {
        protected override int Add(int value, int? increment, int steps)
        {
            return value + (increment ?? 1) * steps;
        }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class DecimalUpDown : UpDownBase<decimal>
    {
        protected override decimal Add(decimal value, decimal? increment, int steps)
        {
            return value + (increment ?? 1m) * steps;
        }

        protected override bool TryParse(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }
    }

    /// <summary>
    /// The text properties a rich text box's format bar reads from the selection.
    /// </summary>
    public static class RichTextBoxFormatBarManager
    {
        public static readonly DependencyProperty FontWeightProperty = TextElement.FontWeightProperty;
        public static readonly DependencyProperty FontStyleProperty = TextElement.FontStyleProperty;
    }
}
