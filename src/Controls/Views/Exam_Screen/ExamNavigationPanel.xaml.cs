/*
 * Exam toolbar whose buttons mostly raise request events, so the hosting screen decides how to
 * save, cancel, reset, start, pause, resume, finish or exit. Overview and Options act directly,
 * through the view model's window and DialogService. When the data context changes, the left panel
 * is shown only if the currently selected question belongs to a ContentGroup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator.Controls.Views.Exam_Screen
{

    public partial class ExamNavigationPanel : UserControl
    {
        public ExamNavigationPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each event is raised with this panel as sender and EventArgs.Empty. The null-conditional
        /// invoke makes a click with no subscriber do nothing.
        /// </summary>
        public event EventHandler SaveRequested;
        public event EventHandler CancelRequested;
        public event EventHandler ResetRequested;
        public event EventHandler StartRequested;
        public event EventHandler PauseRequested;
        public event EventHandler ResumeRequested;
        public event EventHandler FinishRequested;
        public event EventHandler ExitRequested;

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The new context in e is ignored; the group is looked up from the singleton's
            // selected question instead.
            object group = ExamViewModel.Instance.FindGroupContaining(ExamViewModel.Instance.SelectedQuestion);
            // Any other result, including null, hides the panel while keeping its layout space.
            if (group is ContentGroup) LeftPanel.Visibility = Visibility.Visible; else LeftPanel.Visibility = Visibility.Hidden;
        }

        private void OverviewClick(object sender, RoutedEventArgs e)
        {
            // Unlike the request events, this calls the window held by the view model directly, so
            // the host isn't notified.
            ExamViewModel.Instance.Window.ShowOverview();
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            SaveRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OptionsClick(object sender, RoutedEventArgs e)
        {
            DialogService.ShowOptionsWindow();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            CancelRequested?.Invoke(this, EventArgs.Empty);
        }

        private void ResetClick(object sender, RoutedEventArgs e)
        {
            ResetRequested?.Invoke(this, EventArgs.Empty);
        }

        private void StartClick(object sender, RoutedEventArgs e)
        {
            StartRequested?.Invoke(this, EventArgs.Empty);
        }

        private void PauseClick(object sender, RoutedEventArgs e)
        {
            PauseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void ResumeClick(object sender, RoutedEventArgs e)
        {
            ResumeRequested?.Invoke(this, EventArgs.Empty);
        }

        private void FinishClick(object sender, RoutedEventArgs e)
        {
            FinishRequested?.Invoke(this, EventArgs.Empty);
        }

        private void ExitClick(object sender, RoutedEventArgs e)
        {
            ExitRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
