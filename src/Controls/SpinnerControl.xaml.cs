/*
 * A WPF integer spinner: a text box bound two-way to Value, with up and down buttons and the mouse
 * wheel moving it by Step. Every write is clamped into the MinValue to MaxValue range, both by the
 * property setters and by validate. validate also runs whenever the Value dependency property
 * changes by any route. Changes to Value, MinValue and MaxValue raise ValueChanged, while only
 * Value changes raise PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Simulator.Controls
{
    /// <summary>
    /// Логика взаимодействия для SpinnerControl.xaml
    /// </summary>
    public partial class SpinnerControl : UserControl
    {
        public SpinnerControl()
        {
            InitializeComponent();
            // Updating the source on each text change pushes every keystroke into Value, so typed
            // input is clamped as it is entered rather than when focus leaves.
            textValue.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, ElementName = "rootSpinnerControl" });
            // A binding writes the dependency property directly and never runs the Value setter.
            // This hook, together with the validate handler attached below, is what clamps values
            // typed into the text box.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ValueProperty, typeof(SpinnerControl)).AddValueChanged(this, (s, e) => PropertyChanged?.Invoke(s, e));
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ValueProperty, typeof(SpinnerControl)).AddValueChanged(this, (s, e) => ValueChanged?.Invoke(s, e));
            // Bound changes also count as value changes, since moving a limit can shift what Value
            // is allowed to be.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(MinValueProperty, typeof(SpinnerControl)).AddValueChanged(this, (s, e) => ValueChanged?.Invoke(s, e));
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(MaxValueProperty, typeof(SpinnerControl)).AddValueChanged(this, (s, e) => ValueChanged?.Invoke(s, e));
            PropertyChanged += (x, y) => validate();
        }
        /// <summary>
        /// Pulls MinValue down to MaxValue if they cross, then clamps Value into the range. Its
        /// writes go through the setters, which call validate again, but that pass finds nothing
        /// left to change.
        /// </summary>
        private void validate()
        {
            if (MinValue > MaxValue) MinValue = MaxValue;
            if (MaxValue < MinValue) MaxValue = MinValue;
            if (Value < MinValue) Value = MinValue;
            if (Value > MaxValue) Value = MaxValue;
        }
        public event EventHandler PropertyChanged;
        public event EventHandler ValueChanged;

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(int), typeof(SpinnerControl), new PropertyMetadata(0));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(int), typeof(SpinnerControl), new PropertyMetadata(0));
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(int), typeof(SpinnerControl), new PropertyMetadata(1));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(SpinnerControl), new PropertyMetadata(0));

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            // A new minimum above the current maximum is cut down to it, so raise MaxValue before
            // MinValue. With both at the default 0, setting MinValue to 5 stores 0.
            set { if (value > this.MaxValue) value = this.MaxValue; SetValue(MinValueProperty, value); validate(); }
        }
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { if (value < this.MinValue) value = this.MinValue; SetValue(MaxValueProperty, value); validate(); }
        }
        public int Step
        {
            get { return (int)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            // Clamps before storing, so with the default bounds of 0 and 0 every assignment stores
            // 0 until MaxValue is raised.
            set { if (value < this.MinValue) value = this.MinValue;  if (value > this.MaxValue) value = this.MaxValue; SetValue(ValueProperty, value); validate(); }
        }

        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            // The result is clamped by the setter: with MinValue 0, MaxValue 10, Value 8 and Step
            // 5, this gives 13, stored as 10.
            this.Value += this.Step;
        }

        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            this.Value -= this.Step;
        }

        private void textValue_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Any positive wheel delta is exactly one step up, whatever its size; zero or negative
            // is one step down.
            if (0 < e.Delta)
                this.Value += this.Step;
            else
                this.Value -= this.Step;
        }
    }
}
