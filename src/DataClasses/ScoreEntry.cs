namespace Simulator.DataClasses
{
    /// <summary>
    /// The summary of an exam file that a bulk import reads: its number, name and counts.
    /// </summary>
    public class ScoreEntry
    {
        public string ExamNumber { get; set; }
        public string ExamName { get; set; }
        public int QuestionCount { get; set; }
        public int ExamCount { get; set; }
    }
}
