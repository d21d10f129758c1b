/*
 * Holds one answer to one question within a session: the given answer, its score, a mark flag, and
 * attempt and sequence counters.
 */
namespace Simulator.DataClasses {
    using System;

    public class ExamAttempt {

        public Guid Id { get; set; }
        public Guid SessionId { get; set; }
        public Guid QuestionId { get; set; }
        public bool IsMarked { get; set; }
        public string Answer { get; set; }
        public double Score { get; set; }
    
        public int Attempt { get; set; }

        public int Sequence { get; set; }
    }
}
