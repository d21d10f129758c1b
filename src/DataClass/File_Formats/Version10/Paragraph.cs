/*
 * Wraps a quiz answer's text for JSON storage under a short key, converting from a QuizAnswer and
 * back again through ToRecord.
 */
using Newtonsoft.Json;
using XamlWriter = System.Windows.Markup.XamlWriter;
using XamlReader = System.Windows.Markup.XamlReader;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class Paragraph
    {
        [JsonProperty(PropertyName = "d0")]
        public string Text { get; set; }

        public Paragraph()
        {
            this.Text = "";
        }

        public Paragraph(Simulator.DataClasses.QuizAnswer answer)
        {
            this.Text = answer.Answer;

            this.Source = answer;
        }

        /// <summary>
        /// Builds a fresh QuizAnswer that carries only the text, so other fields of the original
        /// answer are not restored from Source.
        /// </summary>
        internal Simulator.DataClasses.QuizAnswer ToRecord()
        {
            return new DataClasses.QuizAnswer
            {
                Answer = this.Text
            };
        }

        [JsonIgnore]
        public object Source { get; set; }
    }
}
