/*
 * Shows one selectable answer as a radio button, with placeholder and content borders that swap
 * visibility and a hover border whose style follows the mouse. A click selects the answer unless
 * the shared ExamViewModel instance has UseSavedSessions set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Simulator.DataClasses;

namespace Simulator.Controls.Views.Exam_Screen
{

    public partial class ExamRadioView : UserControl
    {
        public ExamRadioView()
        {
            InitializeComponent();
        }

        public void HandleActionClick(object sender, RoutedEventArgs e)
        {
            // Only sets the radio to checked, so clicking an already selected answer leaves it
            // selected.
            if (!ExamViewModel.Instance.UseSavedSessions) AnswerRadio.IsChecked = true;
        }

        public void SetPlaceholderVisibility(bool v)
        {
            // True shows the content and hides the placeholder; false does the reverse.
            if (v)
            {
                PlaceholderBorder.Visibility = Visibility.Hidden;
                ContentBorder.Visibility = Visibility.Visible;
            }
            else
            {
                PlaceholderBorder.Visibility = Visibility.Visible;
                ContentBorder.Visibility = Visibility.Hidden;
            }
        }

        public void HideBorders()
        {
            PlaceholderBorder.Visibility = Visibility.Hidden;
            ContentBorder.Visibility = Visibility.Hidden;
        }

        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            // FindResource throws if the key can't be found, and as yields null if the resource
            // isn't a Style.
            HoverBorder.Style = FindResource("BorderHovered") as Style;
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            HoverBorder.Style = FindResource("BorderNotHovered") as Style;
        }

        private void DocumentViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Control alone matches; handling the preview keeps the wheel event from the
            // viewer.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = true;
            }
        }
    }
}
