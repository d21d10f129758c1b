namespace Simulator.DataClasses {
    using System;
    using System.Windows;


    public class CountdownTimer2 : DependencyObject {


        public int Index { get; set; }
        public int Total { get; set; }
        public int Limit { get; set; }
        public int Current { get; set; }
        public int Step { get; set; }
        public int Offset { get; set; }
        public int Warnings { get; set; }
        public int Errors { get; set; }
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// IsWithinLimit holds while Current is less than or equal to Limit, so reaching Limit
        /// exactly still counts as within it; IsOverLimit is its exact negation.
        /// </summary>
        public bool IsWithinLimit { get { return Current <= Limit; } }
        public bool IsOverLimit { get { return !IsWithinLimit; } }
    }
}
