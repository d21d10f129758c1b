/*
 * Plain holder for a data file's summary: exam number and name, and question and exam counts.
 */
namespace Simulator.DataClasses
{
    public class DataFileInfo
    {
        public string examNumber { get; set; }
        public string examName { get; set; }
        public int questionsCount { get; set; }
        public int examsCount { get; set; }

    }
}
