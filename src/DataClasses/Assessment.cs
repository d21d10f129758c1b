/*
 * Holds an assessment's JSON-mapped data, where questions sit either in the flat Questions list or
 * inside QuestionGroup entries in Items, and counts and resets both forms.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Simulator.DataClasses
{
    public class Assessment
    {
        [JsonProperty(PropertyName = "id")] public Guid Id { get; set; }
        [JsonProperty(PropertyName = "name")] public string Name { get; set; }
        [JsonProperty(PropertyName = "testId")] public Guid TestId { get; set; }
        [JsonProperty(PropertyName = "caseStudy")] public string CaseStudy { get; set; }
        [JsonProperty(PropertyName = "items")] public ObservableCollection<object> Items { get; set; }
        [JsonProperty(PropertyName = "questions")] public ObservableCollection<Question> Questions { get; set; }

        /// <summary>
        /// Gives text such as "Quiz (12 questions)", with the number taken from CountQuestions.
        /// </summary>
        [JsonIgnore] public string DisplayName => Name + " (" + CountQuestions() + " questions)";
        public Assessment()
        {
            Name = CaseStudy = "";
            Items = new ObservableCollection<object>();
            Questions = new ObservableCollection<Question>();
            Questions.Clear();
        }

        public int CountQuestions()
        {
            // A non-empty Questions list wins; otherwise each QuestionGroup in Items adds its
            // Answers count, so groups with 3 and 4 answers give 7, and other item types add
            // nothing.
            if (Questions.Count > 0) return Questions.Count;
            else
            {
                int count = 0;
                foreach (var question in Items)
                    if (question is QuestionGroup group)
                        count += group.Answers.Count;
                return count;
            }
        }

        public void Clear()
        {
            // Group items are reset in place and kept, while flat questions release their answers
            // and are then removed, so later counts come from Items.
            foreach (var obj in Items)
            {
                if (obj is ContentGroup)
                    (obj as ContentGroup).ClearAll();
                else if (obj is QuestionGroup)
                    (obj as QuestionGroup).Reset();
            }
            foreach (var obj in Questions)
            {
                obj.ReleaseAnswers();
            }
            Questions.Clear();
        }
    }
}
