/*
 * Code-behind for a WPF user control that scrolls its whole content itself, moving PageScroller by
 * each wheel turn.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Shapes;
using Application = System.Windows.Application;
using Path = System.IO.Path;

namespace Simulator.Controls.Case_Study_Parts
{
    public partial class ScrollableCaseStudyControl : UserControl
    {
        public ScrollableCaseStudyControl()
        {

            InitializeComponent();

        }

        private void UserControl_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Delta is positive when the wheel turns away from the user, so subtracting scrolls
            // up: offset 300 with delta 120 gives 180.
            PageScroller.ScrollToVerticalOffset(PageScroller.VerticalOffset - e.Delta);
            // Handled, so the scroller and the children do not scroll the same notch again.
            e.Handled = true;
        }
    } 
}
