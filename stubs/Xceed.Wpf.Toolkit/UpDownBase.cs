// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit), which no package registry serves:
// the numeric up/down box that DoubleUpDown, IntegerUpDown and DecimalUpDown share, written from
// how the designer's dialogs use them.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// A text box that shows Value in FormatString, steps it by Increment with its buttons and the
    /// arrow keys, keeps it between Minimum and Maximum and raises ValueChanged on every change.
    /// </summary>
    public abstract class UpDownBase<T> : UserControl where T : struct, IFormattable, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null, OnLimitChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null, OnLimitChanged));
        /// <summary>
        /// Increment reads as null in this stub until it is set, whereas the toolkit's numeric
        /// boxes start it at 1; Add treats null as 1, so stepping comes out the same.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null));
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(UpDownBase<T>), new PropertyMetadata("", (d, e) => ((UpDownBase<T>)d).ShowValue()));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(UpDownBase<T>), new PropertyMetadata(false, (d, e) => ((UpDownBase<T>)d).textBox.IsReadOnly = (bool)e.NewValue));
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0) };

        protected UpDownBase()
        {
            RepeatButton up = new RepeatButton { Content = "▲", FontSize = 6, Focusable = false };
            RepeatButton down = new RepeatButton { Content = "▼", FontSize = 6, Focusable = false };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);
            UniformGrid buttons = new UniformGrid { Rows = 2, Width = 16 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(textBox);
            BorderBrush = System.Windows.Media.Brushes.Gray;
            BorderThickness = new Thickness(1);
            Content = panel;
            textBox.LostFocus += (s, e) => CommitText();
            textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
        }

        public T? Value { get { return (T?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public T? Minimum { get { return (T?)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public T? Maximum { get { return (T?)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public T? Increment { get { return (T?)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }
        public string FormatString { get { return (string)GetValue(FormatStringProperty); } set { SetValue(FormatStringProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }

        /// <summary>
        /// The text the box shows: Value in FormatString, or empty when Value is null.
        /// </summary>
        public string Text { get { return textBox.Text; } set { textBox.Text = value; CommitText(); } }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// value + steps * increment (1 when no Increment is set), in the box's own type.
        /// </summary>
        protected abstract T Add(T value, T? increment, int steps);

        protected abstract bool TryParse(string text, out T value);

        private void Step(int steps)
        {
            if (IsReadOnly)
                return;
            CommitText();
            T start = Value ?? Minimum ?? default(T);
            Value = Value.HasValue ? Add(start, Increment, steps) : start;
        }

        private void CommitText()
        {
            T parsed;
            if (string.IsNullOrWhiteSpace(textBox.Text))
                Value = null;
            else if (TryParse(textBox.Text.Trim(), out parsed))
                Value = parsed;
            ShowValue();
        }

        private void ShowValue()
        {
            textBox.Text = Value.HasValue ? Value.Value.ToString(FormatString, CultureInfo.CurrentCulture) : "";
        }

        /// <summary>
        /// In this stub only the arrow keys and the buttons step the value; the toolkit's boxes
        /// also step on the mouse wheel.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Step(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                CommitText();
            }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            UpDownBase<T> box = (UpDownBase<T>)d;
            T? value = (T?)baseValue;
            if (!value.HasValue)
                return null;
            if (box.Minimum.HasValue && value.Value.CompareTo(box.Minimum.Value) < 0)
                return box.Minimum.Value;
            if (box.Maximum.HasValue && value.Value.CompareTo(box.Maximum.Value) > 0)
                return box.Maximum.Value;
            return value.Value;
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpDownBase<T> box = (UpDownBase<T>)d;
            box.ShowValue();
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }
}
