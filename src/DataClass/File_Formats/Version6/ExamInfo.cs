/*
 * Holds the exam header of the older file format and converts it into an Exam model. Json.NET
 * builds it through the parameterless constructor, so any field absent from the file keeps an
 * empty string or zero. ToModel copies the descriptive fields, puts PassingScore into Counter,
 * sets the exam to inactive, and gives it no sections and a new Guid.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;

namespace Simulator.DataClass.File_Formats.Version6
{
    public class ExamInfo
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "number")]
        public string Number { get; set; }
        [JsonProperty(PropertyName = "passingScore")]
        public int PassingScore { get; set; }
        [JsonProperty(PropertyName = "timeLimitMinutes")]
        public int TimeLimitMinutes { get; set; }
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        [JsonProperty(PropertyName = "fileName")]
        public string FileName { get; set; }
        [JsonProperty(PropertyName = "testVersion")]
        public string TestVersion { get; set; }
        [JsonProperty(PropertyName = "dateDate")]
        public string Date { get; set; }
        [JsonProperty(PropertyName = "examAuthor")]
        public string Author { get; set; }
        [JsonProperty(PropertyName = "fileKey")]
        public string FileKey { get; set; }
        [JsonProperty(PropertyName = "resultKey")]
        public string ResultKey { get; set; }
        public ExamInfo()
        {
            Id = 0;
            Name = "";
            Number = "";
            PassingScore = 0;
            TimeLimitMinutes = 0;
            Description = "";
            FileName = "";
            TestVersion = "";
            Date = "";
            Author = "";
            // This chained assignment gives both keys an empty string.
            FileKey = ResultKey = "";
        }
        internal Exam ToModel()
        {
            // A new Guid is drawn on every call, so converting the same header twice gives two
            // exams with different Ids. Attachments starts as an empty collection rather than
            // null.
            Exam exam = new Exam
            {
                Author = Author,
                ExamDate = Date,
                Number = Number,
                Name = Name,
                TestVersion = TestVersion,
                TimeLimitMinutes = TimeLimitMinutes,
                Counter = PassingScore,
                Id = System.Guid.NewGuid(),
                Description = Description,
                Format = ActivationState.Inactive,
                Attachments = new System.Collections.ObjectModel.ObservableCollection<ExamSection>()
            };
            return exam;
        }
    }
}
