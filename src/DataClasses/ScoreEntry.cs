namespace Simulator.DataClasses
{
    /// <summary>
    /// Plain score row; Rank is stored, not computed here.
    /// </summary>
    public class ScoreEntry
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public int Score { get; set; }
        public int Rank { get; set; }
    }
}
