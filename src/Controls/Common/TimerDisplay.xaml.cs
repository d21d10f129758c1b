using System.Windows;
using System.Windows.Controls;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Windows;
namespace Simulator.Controls.Common
{
    public partial class TimerDisplay : UserControl
    {
        public TimerDisplay()
        {
            InitializeComponent();
        }
        #region Events
        private void TimerDisplay_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler runs for every TimeUpdated raised by the shared Progress object, while
            // the control is loaded.
            ExamViewModel.Instance.Progress.Ticked += new System.EventHandler<System.TimeSpan>(Progress_TimeUpdated);
        }

        private void TimerDisplay_Unloaded(object sender, RoutedEventArgs e)
        {
            ExamViewModel.Instance.Progress.Ticked -= Progress_TimeUpdated;
        }

        /// <summary>
        /// Event handler for updating timespan display
        /// </summary>
        private void Progress_TimeUpdated(object sender, System.TimeSpan timeSpan)
        {
            // Shows two-digit hours, minutes and seconds. For example, 1 h 5 min 9 s shows
            // 01:05:09. The days part is not shown, so 25 h shows 01:00:00.
            TimeText.Text = timeSpan.ToString(@"hh\:mm\:ss");
        }
        #endregion
    }
}
