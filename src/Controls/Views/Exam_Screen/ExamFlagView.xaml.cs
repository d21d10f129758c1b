/*
 * Shows one flaggable exam item in a WPF control, with a placeholder border and a content border
 * that swap visibility, and a hover border whose style follows the mouse. Clicking the action
 * toggles the flag checkbox unless the shared ExamViewModel instance has UseSavedSessions set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Simulator.DataClasses;

namespace Simulator.Controls.Views.Exam_Screen
{

    public partial class ExamFlagView : UserControl
    {
        public ExamFlagView()
        {
            InitializeComponent();
        }

        public void HandleActionClick(object sender, RoutedEventArgs e)
        {
            if (!ExamViewModel.Instance.UseSavedSessions)
                FlagCheckBox.IsChecked = !FlagCheckBox.IsChecked;
        }

        public void SetPlaceholderVisibility(bool v)
        {
            // True hides the placeholder and shows the content; false does the reverse. Hidden
            // keeps each border's layout space.
            if(v)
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
            HoverBorder.Style = FindResource("BorderHovered") as Style;
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            HoverBorder.Style = FindResource("BorderNotHovered") as Style;
        }

        private void DocumentViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Control pressed alone matches this equality test. Marking the preview handled
            // stops the wheel event from reaching the viewer.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = true;
            }
        }
    }
}
