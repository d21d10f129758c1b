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

		/// <summary>
		/// Loaded can fire again when the control re-enters the tree, and BeginAnimation then
		/// replaces the running animations rather than stacking them.
		/// </summary>
		void OnLoaded(object sender, RoutedEventArgs e)
		{
			AnimateEllipse(ellipse1, 60, 100, 0.5, 0, 0.03, 0.5);
			AnimateEllipse(ellipse2, 0, 100, 1.0, 0.2, 0.0, 1.0);
			AnimateEllipse(ellipse3, 100, 0, 1.5, 0, 0.03, 1.5);
			AnimateEllipse(ellipse4, 30, 100, 1.3, 0.1, 0.0, 1.3);
		}

		/// <summary>
		/// One animation drives both width and height so the dot stays round. Without AutoReverse,
		/// each cycle jumps back to From.
		/// </summary>
		private void AnimateEllipse(System.Windows.Shapes.Ellipse ellipseObject, int v1, int v2, double t1, double v3, double v4, double t2)
		{
			DoubleAnimation d1 = new DoubleAnimation();
			d1.From = v1;
			d1.To = v2;
			d1.RepeatBehavior = RepeatBehavior.Forever;
			d1.Duration = new Duration(TimeSpan.FromSeconds(t1));
			ellipseObject.BeginAnimation(Ellipse.WidthProperty, d1);
			ellipseObject.BeginAnimation(Ellipse.HeightProperty, d1);

			DoubleAnimation d = new DoubleAnimation();
			d.RepeatBehavior = RepeatBehavior.Forever;
			d.From = v3;
			d.To = v4;
			d.Duration = new Duration(TimeSpan.FromSeconds(t2));
			ellipseObject.BeginAnimation(Ellipse.OpacityProperty, d);
		}
	}
}
