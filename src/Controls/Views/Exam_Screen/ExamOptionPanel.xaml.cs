using System;
using System.Windows;
using System.Windows.Controls;
using Simulator.Repos;
using Simulator.DataClasses;

namespace Simulator.Controls.Views.Exam_Screen
{
    /// <summary>
    /// Question options panel.
    /// </summary>
    public partial class ExamOptionPanel : UserControl
    {
        #region Properties

        /// <summary>
        /// Triggered when the item is selected.
        /// </summary>
        public event EventHandler Selected;

        /// <summary>
        /// Triggered when the item is deselected.
        /// </summary>
        public event EventHandler Deselected;

        #endregion

        #region Constructor

        public ExamOptionPanel()
        {
            this.InitializeComponent();
        }

        #endregion

        private void OnUpButton_Clicked(object sender, RoutedEventArgs e)
        {
            this.Selected?.Invoke(this, new EventArgs());
        }

        private void OnDownButton_Clicked(object sender, RoutedEventArgs e)
        {
            this.Deselected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This handler is wired to both Checked and Unchecked, so every toggle marks the selected
        /// question and writes its attempt.
        /// </summary>
        private void OnFlag_Changed(object sender, RoutedEventArgs e)
        {
            ExamViewModel.Instance.SelectedQuestion.IsMarked = FlagCheckBox.IsChecked == true;
            ExamAttempt sessionItem = ExamViewModel.Instance.CurrentSession.FindAttempt(ExamViewModel.Instance.SelectedQuestion.Id);
            // Without a matching attempt the toggle is not stored.
            if (sessionItem != null)
            {
                sessionItem.IsMarked = ExamViewModel.Instance.SelectedQuestion.IsMarked;

                SessionItemRepository.UpdateAsync(sessionItem); 
            }
        }
    }
}
