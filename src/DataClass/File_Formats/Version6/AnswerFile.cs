using System;

using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats.Version6
{

    #region Objects
    /// <summary>
    /// Class that contains the data for the Answer in the v6 input file.
    /// </summary>
    public class AnswerFile
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "answer")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "questionId")]
        public int QuestionId { get; set; }

        internal DataClasses.QuizAnswer ToModel()
        {
            return new DataClasses.QuizAnswer()
            {
                Id = Guid.NewGuid(),
                Answer = this.Text
            };
        }
    }

    /// <summary>
    /// Class that contains a page of a case study, with its title, content and order.
    /// </summary>
    public class CaseStudyPage
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; }

        [JsonProperty(PropertyName = "order")]
        public int Order { get; set; }
    }
    #endregion

}
