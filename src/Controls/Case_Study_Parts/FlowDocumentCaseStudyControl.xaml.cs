/*
 * WPF user control whose code-behind builds its XAML and swallows Ctrl plus mouse-wheel before the
 * flow document viewer gets it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Simulator.Controls.Case_Study_Parts
{
    public partial class FlowDocumentCaseStudyControl : UserControl
    {
        public FlowDocumentCaseStudyControl() : base()
        {
            InitializeComponent();
        }

        private void FlowDocumentScrollViewer_Click(object sender, RoutedEventArgs e)
        {

        }

        private void FlowDocumentScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Marking the preview event handled stops Ctrl+wheel zooming; a plain wheel turn
                // still scrolls normally.
                e.Handled = true;
            }
        }
    }        
}
