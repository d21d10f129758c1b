/*
 * Holds a test file in format version 6 and turns it into the application's exam models.
 * Newtonsoft.Json fills TestInfo, Exams and Sections from the keys "testInfo", "examsInfo" and
 * "sections". Items and Registry are marked JsonIgnore, so they start empty and are never read
 * from or written to the file. BuildPageList turns the sections into ExamSection entries and
 * writes the registry's identifier back into each section's Key. ToTestInfoModel copies TestInfo
 * into an Exam, so TestInfo must be set first, because its default is null.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats
{
    /// <summary>
    /// Test file in format version 6.
    /// </summary>
    public class ExamDocumentV6
    {
        #region V6 group "V6"
        /// <summary>
        /// Information about the test.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "testInfo")]
        public Simulator.DataClass.File_Formats.Version6.ExamInfo TestInfo = null;
        /// <summary>
        /// Standards for the assessment.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "examsInfo")]
        public List<Simulator.DataClass.File_Formats.Version6.CaseStudyRecord> Exams = new List<Simulator.DataClass.File_Formats.Version6.CaseStudyRecord>();
        /// <summary>
        /// The list of sections.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "sections")]
        public List<Simulator.DataClass.File_Formats.Version6.QuestionSection> Sections = new List<Simulator.DataClass.File_Formats.Version6.QuestionSection>();
        /// <summary>
        /// Questions.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<Simulator.DataClass.File_Formats.Version6.ExamQuestion> Items { get; set; } = new List<Simulator.DataClass.File_Formats.Version6.ExamQuestion>();
        /// <summary>
        /// Registry of identifiers.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Simulator.ServiceClasses.GuidRegistry Registry = new Simulator.ServiceClasses.GuidRegistry();
        #endregion

        #region V6 group "V8"
        /// <summary>
        /// Create a collection of sections.
        /// </summary>
        /// <returns>
        /// Return a collection of sections.
        /// </returns>
        internal System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection> BuildPageList(Simulator.ServiceClasses.GuidRegistry guidRegistry)
        {
            // A new collection is built on each call, so the caller owns it, and changes to it do
            // not reach Sections.
            System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection> sections = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection>();
            // Entries keep the file's section order; an empty Sections list gives an empty
            // collection.
            foreach (Simulator.DataClass.File_Formats.Version6.QuestionSection section in this.Sections)
            {
                // Stores the identifier the given registry returns for the section's file Id on
                // the section itself, so Key holds that value only after this method has run. The
                // registry is passed in, not this document's Registry field.
                section.Key = guidRegistry.GetSectionId(section.Id);
                // Every section starts with a Counter of 0 and takes its Id from the Key that was
                // just set.
                sections.Add(
                    new Simulator.DataClasses.ExamSection
                    {
                        Id = section.Key,
                        Counter = 0,
                        Name = section.Name
                    });
            }
            // Holds one entry per section, e.g. three sections in the file give three entries.
            return sections;
        }
        /// <summary>
        /// Creates the exam model from the test information.
        /// </summary>
        /// <returns>
        /// Return the exam model.
        /// </returns>
        internal Simulator.DataClasses.Exam ToTestInfoModel()
        {
            // A null TestInfo throws a NullReferenceException here. Date fills ExamDate and
            // PassingScore fills Counter; the other fields keep their names.
            return new Simulator.DataClasses.Exam()
            {
                Name = this.TestInfo.Name,
                Number = this.TestInfo.Number,
                TestVersion = this.TestInfo.TestVersion,
                TimeLimitMinutes = this.TestInfo.TimeLimitMinutes,
                Author = this.TestInfo.Author,
                Description = this.TestInfo.Description,
                ExamDate = this.TestInfo.Date,
                Counter = this.TestInfo.PassingScore
            };
        }
        #endregion
    }
}
