using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Simulator.Repos;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Windows;
using Simulator.Controls.Common;

namespace Simulator.Controls.Views.Exam_Score_Screen
{
    /// <summary>
    /// Exam score screen control.
    /// </summary>
    public partial class ExamScoreScreen : UserControl
    {
        #region Properties  
 
        /// <summary>
        /// Triggered when the score report is requested.
        /// </summary>
        public event EventHandler ScoreReportRequested;

        /// <summary>
        /// Triggered when the retake button is clicked.
        /// </summary>
        public event EventHandler RetryRequested;

        /// <summary>
        /// Triggered when the exit button is clicked.
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion

        #region Constructor

        public ExamScoreScreen()
        {
            InitializeComponent();
        }

        #endregion

        private void OnVisualizeReport(object sender, RoutedEventArgs e)
        {
            // This opens the navigation window at its score report section directly. No event is
            // raised for it.
            DialogService.ShowInterfaceWindow(NavigationWindow.Section.ScoreReport);
        }

        private void OnOpenReportStorageClick(object sender, RoutedEventArgs e)
        {
            // This opens the options window directly, and no event is raised.
            DialogService.ShowOptionsWindow();
        }

        private void OnRetryClick(object sender, RoutedEventArgs e)
        {
            // The event is raised with null args, so handlers must not read e.
            this.RetryRequested?.Invoke(this, null);
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            // These are also null args. With no subscriber the click does nothing.
            this.CloseRequested?.Invoke(this, null);
        }
    }
}
