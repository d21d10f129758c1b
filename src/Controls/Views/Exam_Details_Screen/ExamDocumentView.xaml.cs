using System.Windows.Controls;

namespace Simulator.Controls.Views.Exam_Details_Screen
{
    /// <summary>
    /// Interaction logic for ExamDocumentView.xaml
    /// </summary>
    public partial class ExamDocumentView : UserControl
    {
        public ExamDocumentView() => InitializeComponent();

        /// <summary>
        /// Shows the loaded exam's description.
        /// </summary>
        private void DocumentViewer_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            DocumentViewer.Document = ServiceClasses.XamlTextHelper.HtmlToDocument((DataContext as DataClasses.ExamViewModel)?.SelectedCourse?.Description);
        }

        //Check for Control keypress and disable
        private void DocumentViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Ctrl+wheel would zoom the viewer; handling the preview event stops it there, while
            // plain wheel scrolling still passes.
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                e.Handled = true;
        }
    }
}
