/*
 * Holds one question record of the Version10 format, with its HTML texts, numeric settings,
 * paragraph list and in-memory Guid links, and converts it into a Question model. ToModel takes
 * the Guid from the registry by Number, casts Minimum to the question kind, turns each Paragraph
 * into an answer labelled by its position, appends RelatedUids to the exhibit image ids, and calls
 * BuildKey last. RemoveDivTags strips the literal empty DIV element from every HTML field and each
 * paragraph text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.DataClass.File_Formats.Version10;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class RunRecord
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "d0")] public int Number { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d1")] public string Title { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d2")] public string BodyHtml { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d3")] public string SummaryHtml { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d4")] public string FooterHtml { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d5")] public int Minimum { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d6")] public int Maximum { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d7")] public int Step { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d8")] public int Revision { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d9")] public int Order { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d10")] public bool IsEnabled { get; set; }
        /// <summary>
        /// Its key is "d13" although it is declared before "d11" and "d12"; reading JSON matches by
        /// key, not by declaration order.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "d13")] public int Mode { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d11")] public List<Paragraph> Details { get; set; } = new List<Paragraph>();
        [Newtonsoft.Json.JsonProperty(PropertyName = "d12")] public List<int> Indices { get; set; } = new List<int>();
        [Newtonsoft.Json.JsonIgnore] public Guid Uid { get; set; }
        /// <summary>
        /// These links are never serialized; of them, ToModel reads only GroupUid and RelatedUids.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public Guid ParentUid { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid SourceUid { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid TargetUid { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid ThemeUid { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid GroupUid { get; set; }
        [Newtonsoft.Json.JsonIgnore] public List<Guid> RelatedUids { get; set; } = new List<Guid>();
        public RunRecord()
        {
            Number = 0;
            Title = BodyHtml = SummaryHtml = FooterHtml = "";
            Minimum = Maximum = Step = Revision = Order = Mode = 0;
            IsEnabled = false;
        }
        internal DataClasses.Question ToModel(Simulator.ServiceClasses.GuidRegistry registry)
        {
            // Uid is overwritten with the registry's id for Number on each conversion.
            Uid = registry.GetQuestionId(Number);
            // Minimum is cast straight to ContentObjectKind, so its integer must match an enum
            // value; Answers starts empty so the labelling below begins at position zero, and
            // GroupUid becomes the question's ImageId.
            DataClasses.Question question = new DataClasses.Question { Id = Uid, Kind = (DataClasses.ContentObjectKind)Minimum, Name = Title, QuestionHtml = BodyHtml, Explanation = SummaryHtml, RightAnswers = FooterHtml, Answers = new ObservableCollection<DataClasses.QuizAnswer>(), ImageId = GroupUid };
            foreach (Paragraph paragraph in Details)
            {
                DataClasses.QuizAnswer answer = paragraph.ToRecord();
                // The symbol is the HeaderText entry at the current answer count, so the first
                // paragraph gets entry 0, the second entry 1, and the order of Details decides
                // each answer's symbol.
                answer.Symbol = DataClasses.ExamViewModel.Instance.HeaderText[question.Answers.Count].ToString();
                question.Answers.Add(answer);
            }
            foreach (Guid g in RelatedUids)
            {
                // Related ids are appended in list order after whatever ids Exhibits already
                // holds.
                question.Exhibits.ImageIds.Add(g);
            }
            // BuildKey runs only after answers and exhibits are in place, so it sees the complete
            // question.
            question.BuildKey();
            return question;
        }
        public void RemoveDivTags()
        {
            // Replace is exact and case-sensitive: "<DIV />" is removed, while "<div />" or
            // "<DIV/>" remain unchanged.
            BodyHtml = BodyHtml.Replace("<DIV />", "");
            SummaryHtml = SummaryHtml.Replace("<DIV />", "");
            FooterHtml = FooterHtml.Replace("<DIV />", "");
            foreach (Paragraph paragraph in Details)
                paragraph.Text = paragraph.Text.Replace("<DIV />", "");
        }
        [Newtonsoft.Json.JsonIgnore] public object Payload { get; set; }
    }
}
