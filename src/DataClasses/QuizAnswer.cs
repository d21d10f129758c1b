/*
 * One answer option of a quiz question, mapped to camelCase JSON keys and linked to its question
 * by QuestionId.
 */
using Newtonsoft.Json;
using System;

namespace Simulator.DataClasses
{
    public class QuizAnswer
    {
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "answer")]
        public string Answer { get; set; }

        [JsonProperty(PropertyName = "questionId")]
        public Guid QuestionId { get; set; }

        [JsonProperty(PropertyName = "symbol")]
        public string Symbol { get; set; }

        [JsonProperty(PropertyName = "isCorrect")]
        public bool IsCorrect { get; set; }

        #region public QuizAnswer()
        /// <summary>
        /// Only the strings get defaults. Id and QuestionId stay Guid.Empty and IsCorrect stays
        /// false until set.
        /// </summary>
        public QuizAnswer()
        {
            this.Answer = "";
            this.Symbol = "";
        }

        #endregion

        #region internal void Prepare()
        internal void Prepare()
        {
        }


        #endregion

        /// <summary>
        /// Note is skipped by Json.NET, so it is neither written nor read with the answer.
        /// </summary>
        [JsonIgnore]
        public string Note { get; set; }

        #region public void Reset()
        public void Reset()
        {
        }

        #endregion
    }
}
