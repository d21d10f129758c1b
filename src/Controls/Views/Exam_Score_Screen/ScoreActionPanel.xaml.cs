/*
 * A bottom-bar user control whose only behavior is raising CloseRequested from its exit button
 * handler. What closing means is left to whichever parent subscribes.
 */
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
    /// Bottom bar control.
    /// </summary>
    public partial class ScoreActionPanel : UserControl
    {
        #region Properties

        /// <summary>
        /// Triggered when the exit button is clicked.
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion

        #region Constructor

        public ScoreActionPanel()
        {
            InitializeComponent();
        }

        #endregion

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            // The sender is this panel and the arguments are null, not EventArgs.Empty, so
            // subscribers should not read them.
            CloseRequested?.Invoke(this, null);
        }
    }
}
