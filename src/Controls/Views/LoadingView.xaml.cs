/*
 * A user control that runs a BackgroundWorker and shows its progress in a bar. When the worker
 * finishes, it tells the exam window through ExamViewModel.Instance that loading has completed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Simulator.Controls.Views
{
    public partial class LoadingView : UserControl
    {
        public LoadingView()
        {
            InitializeComponent();
        }

        public void StartLoading()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += OnDoWork;
            // This must be true or ReportProgress throws, and ProgressChanged is never raised.
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += OnProgressChanged;
            // These events are raised on the context that called RunWorkerAsync, usually the UI
            // thread, so their handlers can touch controls.
            worker.RunWorkerCompleted += OnRunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Simulator.DataClasses.ExamViewModel.Instance.Window.LoadingCompleted();
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressPercentage is whatever value the worker passes to ReportProgress.
            progress.Value = e.ProgressPercentage;
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
        }
    }
}
