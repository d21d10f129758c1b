/*
 * Counts a TimeSpan down in one-second steps on a WPF DispatcherTimer, raising Ticked after each
 * step, Finished at zero and Stopped through StopAndNotify. Remaining and State notify bindings
 * through SetProperty; Instance lazily creates a shared timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Simulator.DataClasses
{
    public class CountdownTimer : ServiceClasses.ObservableBase
    {
        private static CountdownTimer _instance;



        public static CountdownTimer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CountdownTimer();
                }

                return _instance;
            }
        }

        public TimeSpan Remaining { get { return _remaining; } set { SetProperty(ref _remaining, value); } }
        public RunState State { get { return _state; } set { SetProperty(ref _state, value); } }

        public event EventHandler Finished;
        public event EventHandler<bool> Stopped;
        public event EventHandler<TimeSpan> Ticked;

        public DispatcherTimer TickTimer = new DispatcherTimer();

        private TimeSpan _remaining = TimeSpan.Zero;
        private RunState _state = RunState.None;


        public CountdownTimer()
        {

            TickTimer.Interval = TimeSpan.FromSeconds(1);

            TickTimer.Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Subtracts before checking: from 3 s, ticks give 2, 1 and 0 s, and the third stops
            // and raises Finished; from zero, the first tick gives −1 s and finishes.
            Remaining = Remaining.Add(-TimeSpan.FromSeconds(1));
            Ticked?.Invoke(this, Remaining);

            if (0 >= Remaining.TotalSeconds)
            {
                Stop();
                Finished?.Invoke(this, null);
            }
        }



        public void Start()
        {
            TickTimer.Start();
            State = RunState.Run;
        }

        /// <summary>
        /// Remaining is left as is, so a later Start resumes from there.
        /// </summary>
        public void Stop()
        {
            TickTimer.Stop();
            State = RunState.None;
        }

        /// <summary>
        /// Stopped carries true if running and false if paused; in state None nothing is raised.
        /// Pause is not set in this class.
        /// </summary>
        public void StopAndNotify()
        {
            if (State == RunState.Run)
            {
                Stop();
                Stopped?.Invoke(this, true);
            }
            else if (State == RunState.Pause)
            {
                Stop();
                Stopped?.Invoke(this, false);
            }
        }




    }

}
