/*
 * Newtonsoft.Json maps these record classes to a version 7 input file, using the lowercase names
 * in the JsonProperty attributes, and each ToModel method turns a record into its DataClasses
 * model. Case studies and questions get their Guid from a GuidRegistry lookup on their integer id
 * and keep it in Key as a side effect. Sections copy a Key the caller must set first, and exams
 * get a fresh Guid on every call. A question's ExhibitIds and CaseStudy are not read from JSON, so
 * the caller fills them before use.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats.Version7
{
    #region Objects
    /// <summary>
    /// Class that contains the data for a Case Study in the input file.
    /// </summary>
    public class CaseStudyFile 
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "questions")]
        public List<int> QuestionIds { get; set; } = new List<int>();
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "cases")]
        public List<CaseStudyDto> Pages { get; set; } = new List<CaseStudyDto>();
        [JsonProperty(PropertyName = "testId")]
        public int TestId { get; set; }
        [JsonProperty(PropertyName = "caseStudy")]
        public string CaseText { get; set; }

        /// <summary>
        /// Key is not serialized and stays Guid.Empty until ToModel assigns it from the registry.
        /// </summary>
        [JsonIgnore]
        public Guid Key { get; set; }

        /// <summary>
        /// Defaults hold when the JSON omits a field, because Newtonsoft only sets properties that
        /// appear in the document.
        /// </summary>
        public CaseStudyFile ()
        {
            this.Id = 0;
            this.Name = "";
            this.TestId = 0;
            this.CaseText = "";
        }

        internal DataClasses.Assessment ToModel(ServiceClasses.GuidRegistry registry)
        {
            // Only Id and Name reach the Assessment. QuestionIds, Pages, TestId and CaseText are
            // not carried over.
            this.Key = registry.GetExamId(this.Id);

            return new DataClasses.Assessment()
            {
                Id = this.Key,
                Name = this.Name
            };
        }
    }

    /// <summary>
    /// Class for handling images.
    /// </summary>
    public class ImageFile
    {
        /// <summary>
        /// A bitmap cached through SetImage takes precedence over Data in GetImage.
        /// </summary>
        private BitmapImage _image;
        [JsonProperty(PropertyName = "imageHash")]
        public string Hash { get; set; }
        [JsonProperty(PropertyName = "imageName")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "imageID")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "imageDump")]
        public string Data
        {
            get
            {
                return _data;
            }
            set
            {
                // Every assignment recomputes Hash from the new data. Newtonsoft sets properties
                // in document order, so if "imageDump" comes after "imageHash" the file's hash is
                // replaced, and if it comes before, the file's hash is kept.
                this.Hash = ServiceClasses.ValueConverter.Md5Hex(value);
                this._data = value;
            }
        }
        [JsonIgnore]
        public Guid Key { get; set; }


        private string _data = "";

        /// <summary>
        /// The result is chosen in three steps: the cached bitmap first, then Data as a file path
        /// if such a file exists, and otherwise Data decoded as base64. GetImage never fills the
        /// cache, so every call without SetImage builds a new bitmap.
        /// </summary>
        public BitmapImage GetImage()
        {
            if (this._image != null)
                return this._image;
            else if (System.IO.File.Exists(this.Data))
                return new BitmapImage(new Uri(this.Data));
            else return ServiceClasses.ValueConverter.Base64ToBitmap(this.Data);
        }

        public void SetImage(BitmapImage image)
        {
            this._image = image;
        }

        /// <summary>
        /// Source calls GetImage on every read, so each binding that reads it may get its own
        /// bitmap instance.
        /// </summary>
        public object Source => this.GetImage();

        public ImageFile Parent { get; set; }

        public ImageFile()
        {
        }

        ~ImageFile()
        {
            this.Parent = null;
            this._image = null;
        }
    }

    /// <summary>
    /// Class that contains the data for a Question in the input file.
    /// </summary>
    public class QuestionFile
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type")]
        public int Type { get; set; }

        [JsonProperty(PropertyName = "answers")]
        public List<AnswerDto> Answers { get; set; } = new List<AnswerDto>();

        [JsonProperty(PropertyName = "exhibits")]
        public List<string> Exhibits { get; set; } = new List<string>();

        [JsonProperty(PropertyName = "section")]
        public SectionFile Section { get; set; }

        [JsonProperty(PropertyName = "isCrypt")]
        public Boolean IsCrypt { get; set; }

        /// <summary>
        /// ExhibitIds is not in the JSON, and the string Exhibits list is never read by ToModel.
        /// The caller must therefore fill ExhibitIds before ToModel, or the question gets no
        /// exhibit images.
        /// </summary>
        [JsonIgnore]
        public List<Guid> ExhibitIds { get; set; } = new List<Guid>();

        [JsonIgnore]
        public Guid Key { get; set; } // new ID

        [JsonProperty(PropertyName = "question")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "caseStudy")]
        public string CaseStudyText { get; set; }

        /// <summary>
        /// CaseStudy is filled only by NormalizeCaseStudy. Before that call it is null.
        /// </summary>
        [JsonIgnore]
        public string CaseStudy { get; set; }

        [JsonProperty(PropertyName = "explanation")]
        public string Explanation { get; set; }

        [JsonProperty(PropertyName = "rightAnswers")]
        public string RightAnswers { get; set; }

        [JsonProperty(PropertyName = "examId")]
        public int ExamId { get; set; }

        [JsonProperty(PropertyName = "testletId")]
        public int TestletId { get; set; }

        internal DataClasses.Question ToModel(ServiceClasses.GuidRegistry registry)
        {
            // The registry turns the file's integer id into the question's Guid, and it is kept in
            // Key for later lookups by the caller.
            this.Key = registry.GetQuestionId(this.Id);

            // Kind is a plain cast of the integer Type with no range check. A value matching none
            // of the branches below yields a question with no answers.
            var question = new DataClasses.Question()
            {
                Id = this.Key,
                QuestionHtml = this.Text,
                Explanation = this.Explanation,
                RightAnswers = this.RightAnswers,
                IsCrypt = this.IsCrypt,
                Kind = (DataClasses.ContentObjectKind)this.Type,
                ImageId = Guid.Empty,
                Name = this.Name
            };

            foreach (var exhibitId in this.ExhibitIds)
                question.Exhibits.ImageIds.Add(exhibitId);

            if (question.Kind == DataClasses.ContentObjectKind.Secondary ||
                question.Kind == DataClasses.ContentObjectKind.Primary)
            {
                // Answers are converted and added in file order.
                foreach (var answer in this.Answers)
                {
                    var answerModel = answer.ToAnswerModel();
                    Application.Current.Dispatcher.Invoke(new Action(() => { }));
                    question.Answers.Add(answerModel);
                }
            }
            else if (question.Kind == DataClasses.ContentObjectKind.Tertiary)
            {
                // Tertiary questions get one synthetic answer whose text is the RightAnswers
                // string. Its Id is a new Guid each time, so calling ToModel twice gives different
                // answer ids.
                var rightAnswer = new DataClasses.QuizAnswer
                {
                    Id = Guid.NewGuid(),
                    Answer = question.RightAnswers
                };
                question.Answers.Add(rightAnswer);
            }

            // BuildKey runs last, after every field, exhibit and answer has been set on the
            // question.
            question.BuildKey();
            return question;
        }

        internal void NormalizeCaseStudy()
        {
            // HTML is stripped before trimming, so whitespace left around removed tags is trimmed
            // as well. The null CaseStudyText of a question without a case study is passed
            // straight to StripHtml.
            var source = ServiceClasses.StringHelpers.StripHtml(this.CaseStudyText);
            this.CaseStudy = source.Trim();
        }
    }

    /// <summary>
    /// Class that contains the data for the Section for the input file.
    /// </summary>
    public class SectionFile
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "counter")]
        public int Counter { get; set; }

        /// <summary>
        /// Nothing in this class assigns Key. It holds Guid.Empty unless the caller sets it before
        /// ToModel.
        /// </summary>
        [JsonIgnore]
        public Guid Key { get; set; } // new ID

        /// <summary>
        /// Counter and Name are copied as read, and Id takes whatever Key currently holds.
        /// </summary>
        internal DataClasses.ExamSection ToModel()
        {
            return new DataClasses.ExamSection()
            {
                Counter = this.Counter,
                Id = this.Key,
                Name = this.Name
            };
        }
    }
    /// <summary>
    /// Class that contains the data for the Exam for the input file.
    /// </summary>
    public class ExamFile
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

        public ExamFile()
        {
            this.Id = 0;
            this.Name = "";
            this.Number = "";
            this.PassingScore = 0;
            this.TimeLimitMinutes = 0;
            this.Description = "";
            this.FileName = "";
            this.TestVersion = "";
            this.Date = "";
            this.Author = "";
            // The chained assignment sets both keys to an empty string.
            this.FileKey = this.ResultKey = "";
        }

        internal DataClasses.Exam ToModel()
        {

            // The exam Id is a new Guid on every call rather than a registry lookup, so two calls
            // produce two distinct exams. PassingScore is stored in Counter. FileName, FileKey,
            // ResultKey and the integer Id are not copied. Format starts as Inactive, and
            // Attachments starts as an empty collection for sections added later.
            var exam = new DataClasses.Exam()
            {
                Author = this.Author,
                ExamDate = this.Date,
                Number = this.Number,
                Name = this.Name,
                TestVersion = this.TestVersion,
                TimeLimitMinutes = this.TimeLimitMinutes,
                Counter = this.PassingScore,
                Id = Guid.NewGuid(),
                Description = this.Description,
                Format = DataClasses.ActivationState.Inactive,
                Attachments = new System.Collections.ObjectModel.ObservableCollection<DataClasses.ExamSection>()
            };
            return exam;
        }
    }
    #endregion
}
