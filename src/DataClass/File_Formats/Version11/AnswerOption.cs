/*
 * Carries one answer's text between the saved JSON form and QuizAnswer in both directions, and
 * keeps the QuizAnswer it came from on the side without writing it to the file.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class AnswerOption
    {
        [JsonProperty(PropertyName = "d0")]
        public string Text { get; set; }
        public AnswerOption()
        {
            Text = "";
        }
        public AnswerOption(QuizAnswer answer)
        {
            Text = answer.Answer;
            Source = answer;
        }
        internal QuizAnswer ToModel()
        {
            QuizAnswer answer = new QuizAnswer
            {
                Answer = Text
            };
            return answer;
        }
        /// <summary>
        /// Not written to JSON, so it is null after loading.
        /// </summary>
        [JsonIgnore]
        public object Source { get; set; }
    }
}
