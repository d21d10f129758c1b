using System;
using System.Windows;
using Simulator.Properties;
using Simulator.DataClasses;
using static Simulator.Properties.Resources;

namespace Simulator.DataClass.File_Formats.Version8
{
    /// <summary>
    /// Variant.
    /// </summary>
    public class Answer
    {
        /// <summary>
        /// Identifier of the variant.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        /// <summary>
        /// Answer of the variant.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "answer")]
        public string AnswerText { get; set; }
        /// <summary>
        /// Identifier of the question.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "questionId")]
        public int QuestionId { get; set; }

        /// <summary>
        /// Converts the variant into the answer model.
        /// </summary>
        /// <returns>The answer model with a new identifier.</returns>
        internal Simulator.DataClasses.QuizAnswer ToAnswerModel()
        {
            // A fresh Guid is generated on every call, so converting the same variant twice yields
            // two answers with different identifiers; the file's integer Id and QuestionId are not
            // carried into the model, so any link to its question must be made by the caller.
            return new Simulator.DataClasses.QuizAnswer() { Answer = this.AnswerText, Id = System.Guid.NewGuid() };
        }
    }
}
