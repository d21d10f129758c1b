/*
 * Converts a quiz question to and from a JSON form with short property keys. The question
 * constructor copies text, kind, section and image references and wraps each answer as an
 * AnswerOption. ToRecord rebuilds a Question and labels each answer from
 * ExamViewModel.Instance.HeaderText in list order. ContainsImage finds an image by embedded token
 * or by id, and StripDividers edits the texts in place. Source holds the object a wrapper was
 * built from and is never written to JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class ArticleDocument
    {
        [JsonProperty(PropertyName = "d0")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d2")]
        public string Body { get; set; }
        [JsonProperty(PropertyName = "d3")]
        public string Summary { get; set; }
        [JsonProperty(PropertyName = "d4")]
        public string Notes { get; set; }
        [JsonProperty(PropertyName = "d5")]
        public int Level { get; set; }
        [JsonProperty(PropertyName = "d6")]
        public Guid OwnerId { get; set; }
        [JsonProperty(PropertyName = "d7")]
        public Guid ParentId { get; set; }
        [JsonProperty(PropertyName = "d8")]
        public Guid ReferenceId { get; set; }
        [JsonProperty(PropertyName = "d9")]
        public Guid ProjectId { get; set; }
        [JsonProperty(PropertyName = "d10")]
        public bool IsHidden { get; set; }
        [JsonProperty(PropertyName = "d11")]
        public List<AnswerOption> Paragraphs { get; set; }
        [JsonProperty(PropertyName = "d12")]
        public List<Guid> ImageIds { get; set; } = new List<Guid>();
        [JsonProperty(PropertyName = "d13")]
        public Guid PrimaryImageId
        {
            get => primaryImageId;
            set => primaryImageId = value;
        }
        /// <summary>
        /// The backing field is hidden from the debugger so only PrimaryImageId shows when
        /// inspecting.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Guid primaryImageId = default;

        /// <summary>
        /// Text fields start as empty strings; Paragraphs is not created here.
        /// </summary>
        public ArticleDocument()
        {
            this.Level = 0;
            this.Notes = this.Summary = this.Body = this.Title = "";
            this.IsHidden = false;
        }


        public ArticleDocument(Simulator.DataClasses.Question question, Guid ownerId, Guid parentId, Guid referenceId)
        {
            // A new Id is generated on every conversion instead of copying the question's Id, so
            // ToRecord on this wrapper yields a question with a different Id.
            this.Id = System.Guid.NewGuid();
            // Kind is stored as its integer value and cast back in ToRecord.
            this.Level = (int)question.Kind;
            this.OwnerId = ownerId;
            this.ParentId = parentId;
            this.ReferenceId = referenceId;
            this.ProjectId = question.Section.Id;
            this.Title = question.Name;
            this.Body = question.QuestionHtml;
            this.Summary = question.Explanation;
            this.Notes = question.RightAnswers;
            this.IsHidden = false;
            this.PrimaryImageId = question.ImageId;
            this.Paragraphs = new List<AnswerOption>();
            foreach (Simulator.DataClasses.QuizAnswer answer in question.Answers)
                this.Paragraphs.Add(new AnswerOption(answer));

            foreach (Guid imageId in question.Exhibits.ImageIds)
                this.ImageIds.Add(imageId);

            this.Source = question;
        }


        /// <summary>
        /// Only Id, kind, the text fields, answers, primary image and exhibit image ids are copied
        /// back; OwnerId, ParentId, ReferenceId, ProjectId and IsHidden are not.
        /// </summary>
        internal Simulator.DataClasses.Question ToRecord()
        {
            Simulator.DataClasses.Question record = new Simulator.DataClasses.Question
            {
                Id = this.Id,
                Kind = (Simulator.DataClasses.ContentObjectKind)this.Level,
                Name = this.Title,
                QuestionHtml = this.Body,
                Explanation = this.Summary,
                RightAnswers = this.Notes,
                Answers = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.QuizAnswer>(),
                ImageId = this.PrimaryImageId
            };
            foreach (AnswerOption option in this.Paragraphs)
            {
                Simulator.DataClasses.QuizAnswer answer = option.ToModel();
                // The symbol is the HeaderText character at the count of answers added so far, so
                // the first option gets HeaderText[0] and the third gets HeaderText[2]; more
                // options than HeaderText has characters makes the index throw.
                answer.Symbol = Simulator.DataClasses.ExamViewModel.Instance.HeaderText[record.Answers.Count].ToString();
                record.Answers.Add(answer);
            }

            foreach (Guid imageId in this.ImageIds)
            {
                record.Exhibits.ImageIds.Add(imageId);
            }

            record.BuildKey();

            return record;
        }


        internal bool ContainsImage(Simulator.DataClasses.ImageAsset image)
        {
            // Checks run in order and stop at the first hit: the token in Body, then in Summary,
            // then the id list, then the primary image; Notes and answer texts are not searched.
            string imgTemp = "[@_img_" + image.Id.ToString() + "_@]";

            if (-1 != this.Body.IndexOf(imgTemp))
                return true;
            else if (-1 != this.Summary.IndexOf(imgTemp))
                return true;
            else
            {
                // FirstOrDefault returns default(Guid) when no entry matches, which the next test
                // treats as not found.
                var foundId = this.ImageIds.FirstOrDefault(x => x == image.Id);

                if (default(Guid) != foundId)
                    return true;
                else if (this.PrimaryImageId == image.Id)
                    return true;
                else
                    return false;
            }
        }


        /// <summary>
        /// Only the exact string "&lt;DIV /&gt;" is removed, so variants such as "&lt;div /&gt;" or
        /// "&lt;DIV/&gt;" remain; Body, Summary, Notes and every answer text are changed in place.
        /// </summary>
        public void StripDividers()
        {
            this.Body = this.Body.Replace("<DIV />", "");
            this.Summary = this.Summary.Replace("<DIV />", "");
            this.Notes = this.Notes.Replace("<DIV />", "");

            foreach (AnswerOption option in this.Paragraphs)
                option.Text = option.Text.Replace("<DIV />", "");
        }


        [JsonIgnore]
        public object Source { get; set; }
    }
}
