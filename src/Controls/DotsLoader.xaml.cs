/*
 * Plays an endless loading animation once the control is loaded. Each of the four ellipses gets
 * one size animation applied to both Width and Height, so it stays round, and a separate opacity
 * fade. Each dot has its own size range, opacity range and periods, so the dots pulse out of step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Simulator.Controls
{
	public partial class DotsLoader : UserControl
	{
		public DotsLoader()
		{
			InitializeComponent();
		}

		void OnLoaded(object sender, RoutedEventArgs e)
		{
			AnimateEllipse(ellipse1, 60, 100, 0.5, 0, 0.03, 0.5);
			AnimateEllipse(ellipse2, 0, 100, 1.0, 0.2, 0.0, 1.0);
			AnimateEllipse(ellipse3, 100, 0, 1.5, 0, 0.03, 1.5);
			AnimateEllipse(ellipse4, 30, 100, 1.3, 0.1, 0.0, 1.3);
		}

		/// <summary>
		/// Sizes are in device-independent units and periods in seconds. For example, ellipse3
		/// shrinks from 100 to 0 over 1.5 s while its opacity goes from 0 to 0.03 over the same 1.5
		/// s, then both restart.
		/// </summary>
		private void AnimateEllipse(Ellipse ellipse, int sizeFrom, int sizeTo, double sizeSeconds, double opacityFrom, double opacityTo, double opacitySeconds)
		{
			DoubleAnimation sizeAnimation = new DoubleAnimation();
			sizeAnimation.From = sizeFrom;
			sizeAnimation.To = sizeTo;
			sizeAnimation.RepeatBehavior = RepeatBehavior.Forever;
			sizeAnimation.Duration = new Duration(TimeSpan.FromSeconds(sizeSeconds));
			ellipse.BeginAnimation(Ellipse.WidthProperty, sizeAnimation);
			ellipse.BeginAnimation(Ellipse.HeightProperty, sizeAnimation);

			DoubleAnimation opacityAnimation = new DoubleAnimation();
			opacityAnimation.RepeatBehavior = RepeatBehavior.Forever;
			opacityAnimation.From = opacityFrom;
			opacityAnimation.To = opacityTo;
			opacityAnimation.Duration = new Duration(TimeSpan.FromSeconds(opacitySeconds));
			ellipse.BeginAnimation(Ellipse.OpacityProperty, opacityAnimation);
		}
	}
}
