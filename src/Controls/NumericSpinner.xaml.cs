/*
 * Integer spinner whose text box is two-way bound to Value and updates on every keystroke. The
 * buttons and the mouse wheel add or subtract Step. The CLR setters clamp the value before storing
 * it and then call CoerceValues. Change hooks raise ValueChanged when Value, MinValue or MaxValue
 * changes, and PropertyChanged only for Value, which runs CoerceValues again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace Simulator.Controls
{
	public partial class NumericSpinner : UserControl
	{
		#region Properties
		/// <summary>
		/// MinValue and MaxValue both default to 0, so Value stays clamped to 0 until MaxValue is
		/// raised.
		/// </summary>
		public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(Int32), typeof(NumericSpinner), new PropertyMetadata(0));
		public int MinValue
		{
			get { return (int)GetValue(MinValueProperty); }
			set
			{
				// A minimum above the maximum is cut down rather than pushing the maximum up. For
				// example, with MaxValue 10, setting MinValue to 15 stores 10.
				if (value > MaxValue) value = MaxValue;
				SetValue(MinValueProperty, value);
				CoerceValues();
			}
		}
	
		public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(Int32), typeof(NumericSpinner), new PropertyMetadata(0));
		public int MaxValue
		{
			get { return (int)GetValue(MaxValueProperty); }
			set
			{
				if (value < MinValue) value = MinValue;
				SetValue(MaxValueProperty, value);
				CoerceValues();
			}
		}
	
		/// <summary>
		/// Step is not range-checked, so a negative Step makes the increment button count down.
		/// </summary>
		public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(Int32), typeof(NumericSpinner), new PropertyMetadata(1));
		public int Step
		{
			get { return (int)GetValue(StepProperty); }
			set { SetValue(StepProperty, value); }
		}

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Int32), typeof(NumericSpinner), new PropertyMetadata(0));
		public int Value
		{
			get { return (int)GetValue(ValueProperty); }
			set
			{
				if (value < MinValue) value = MinValue;
				if (value > MaxValue) value = MaxValue;
				SetValue(ValueProperty, value);
				CoerceValues();
			}
		}
		#endregion


		public NumericSpinner()
		{
			InitializeComponent();
			// The binding writes through ValueProperty and skips the Value setter's clamp.
			// Clamping instead happens through the PropertyChanged hook. With a range of 0 to 10,
			// typing 25 stores 25, then CoerceValues resets it to 10.
			ValueTextBox.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, ElementName = "RootSpinnerControl" });
			System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ValueProperty, typeof(NumericSpinner)).AddValueChanged(this, (s, e) => PropertyChanged?.Invoke(s, e));
			System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ValueProperty, typeof(NumericSpinner)).AddValueChanged(this, (s, e) => ValueChanged?.Invoke(s, e));
			System.ComponentModel.DependencyPropertyDescriptor.FromProperty(MinValueProperty, typeof(NumericSpinner)).AddValueChanged(this, (s, e) => ValueChanged?.Invoke(s, e));
			System.ComponentModel.DependencyPropertyDescriptor.FromProperty(MaxValueProperty, typeof(NumericSpinner)).AddValueChanged(this, (s, e) => ValueChanged?.Invoke(s, e));
			PropertyChanged += (x, y) => CoerceValues();
		}
		
		private void ValueTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// A positive wheel delta adds Step. A zero or negative delta subtracts it.
			if (0 < e.Delta) Value += Step;
			else Value -= Step;
		}

		private void IncrementButton_Click(object sender, RoutedEventArgs e)
		{
			Value += Step;
		}

		private void DecrementButton_Click(object sender, RoutedEventArgs e)
		{
			Value -= Step;
		}

		/// <summary>
		/// The first two checks restore MinValue ≤ MaxValue before Value is clamped into that
		/// range. Each assignment goes through a setter that calls CoerceValues again, and this
		/// stops once no condition holds.
		/// </summary>
		private void CoerceValues()
		{
			if (MinValue > MaxValue) MinValue = MaxValue;
			if (MaxValue < MinValue) MaxValue = MinValue;
			if (Value < MinValue) Value = MinValue;
			if (Value > MaxValue) Value = MaxValue;
		}

		public event EventHandler PropertyChanged;
		public event EventHandler ValueChanged;
	}
}
