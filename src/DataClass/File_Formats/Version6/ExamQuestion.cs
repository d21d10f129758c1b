/*
 * Converts one question of the older file format into a Question model. ToModel takes the
 * question's Guid from the shared GuidRegistry and copies the text, flags and exhibit image keys.
 * It then builds the answers according to the question kind and finally calls BuildKey.
 * TrimCaseStudy separately makes a plain-text copy of the case study.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Simulator.DataClass.File_Formats.Version6
{
    public class ExamQuestion
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "type")]
        public int QuestionType { get; set; }
        [JsonProperty(PropertyName = "section")]
        public QuestionSection Section { get; set; }
        [JsonProperty(PropertyName = "answers")]
        public List<AnswerFile> Answers { get; set; } = new List<AnswerFile>();
        [JsonProperty(PropertyName = "isCrypt")]
        public bool IsEncrypted { get; set; }
        [JsonProperty(PropertyName = "question")]
        public string Text { get; set; }
        [JsonProperty(PropertyName = "caseStudy")]
        public string CaseStudy { get; set; }
        [JsonIgnore]
        public string CleanCaseStudy { get; set; }
        [JsonProperty(PropertyName = "explanation")]
        public string Explanation { get; set; }
        [JsonProperty(PropertyName = "rightAnswers")]
        public string RightAnswers { get; set; }
        [JsonProperty(PropertyName = "examId")]
        public int ExamId { get; set; }
        [JsonIgnore]
        public List<Guid> ReferenceKeys { get; set; } = new List<Guid>();
        [JsonProperty(PropertyName = "testletId")]
        public int TestletId { get; set; }
        [JsonIgnore]
        public Guid Key { get; set; }
        [JsonProperty(PropertyName = "exhibits")]
        public List<string> Exhibits { get; set; } = new List<string>();

        internal Question ToModel(GuidRegistry registry)
        {
            App application = (App)Application.Current;
            // Resolves the file's integer id to a Guid through the registry and also keeps that
            // Guid in Key.
            Key = registry.GetQuestionId(Id);

            Question question = new Question
            {
                Id = Key,
                QuestionHtml = Text,
                Explanation = Explanation,
                RightAnswers = RightAnswers,
                IsCrypt = IsEncrypted,
                Kind = (ContentObjectKind)QuestionType,
                ImageId = Guid.Empty,
                Name = Name
            };
            // ReferenceKeys is not read from JSON, so exhibit images reach the model only if the
            // caller fills the list before ToModel. An empty list leaves the question with no
            // exhibit images.
            foreach (Guid i in ReferenceKeys)
                question.Exhibits.ImageIds.Add(i);
            // Primary and Secondary questions take their answers from the file. A Tertiary
            // question gets a single answer with a fresh Guid that holds the RightAnswers text.
            // Any other kind ends up with no answers.
            if (question.Kind == ContentObjectKind.Secondary ||
                question.Kind == ContentObjectKind.Primary)
            {
                foreach (AnswerFile answerFile in Answers)
                {
                    QuizAnswer answer = answerFile.ToModel();
                    Application.Current.Dispatcher.Invoke(new System.Action(() => { }));
                    question.Answers.Add(answer);
                }
            }
            else if (question.Kind == ContentObjectKind.Tertiary)
            {
                QuizAnswer answer = new QuizAnswer
                {
                    Id = Guid.NewGuid(),
                    Answer = question.RightAnswers
                };
                question.Answers.Add(answer);
            }
            // Runs only after the answers and exhibits are attached, so it works on the finished
            // question.
            question.BuildKey();
            var result = question;
            return result;
        }
        internal void TrimCaseStudy()
        {
            // Stores a plain-text version in CleanCaseStudy, with tags removed and the surrounding
            // whitespace trimmed. CaseStudy itself is not changed.
            CleanCaseStudy = StringHelpers.StripHtml(CaseStudy).Trim();
        }
    }
}
