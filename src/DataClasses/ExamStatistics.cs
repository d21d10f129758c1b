namespace Simulator.DataClasses {
    using System;
    using System.Windows;


    public class ExamStatistics : DependencyObject {


        public int QuestionCount { get; set; }
        public int CorrectCount { get; set; }
        public int AverageScore { get; set; }
        public int PassingScore { get; set; }
        public int IncorrectCount { get; set; }
        public int IncompleteCount { get; set; }
        public int MarkedCount { get; set; }
        public int PercentCorrect { get; set; }
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// IsPassed holds while PassingScore is less than or equal to AverageScore, so reaching it
        /// exactly still counts as a pass; IsFailed is its exact negation.
        /// </summary>
        public bool IsPassed { get { return PassingScore <= AverageScore; } }
        public bool IsFailed { get { return !IsPassed; } }
    }
}
