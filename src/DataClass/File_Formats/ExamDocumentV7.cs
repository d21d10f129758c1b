/*
 * Holds a test file in format version 7 and turns it into the application's exam models, the same
 * way the version 6 document does. Newtonsoft.Json fills TestInfo, Exams and Sections from
 * "testInfo", "examsInfo" and "sections". Items and Registry are marked JsonIgnore, so they are
 * never read from or written to the file. BuildPageList makes one ExamSection per section and
 * writes the registry's identifier back into each section's Key as a side effect. ToTestInfoModel
 * copies TestInfo into an Exam, so TestInfo, which defaults to null, must be set before it is
 * called.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats
{
    /// <summary>
    /// Test file in format version 7.
    /// </summary>
    public class ExamDocumentV7
    {
        #region V7 group "V8"
        /// <summary>
        /// Information about the test.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "testInfo")]
        public Simulator.DataClass.File_Formats.Version7.ExamFile TestInfo = null;
        /// <summary>
        /// Standards for the assessment.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "examsInfo")]
        public List<Simulator.DataClass.File_Formats.Version7.CaseStudyFile> Exams = new List<Simulator.DataClass.File_Formats.Version7.CaseStudyFile>();
        /// <summary>
        /// The list of sections.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "sections")]
        public List<Simulator.DataClass.File_Formats.Version7.SectionFile> Sections = new List<Simulator.DataClass.File_Formats.Version7.SectionFile>();
        /// <summary>
        /// Questions.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<Simulator.DataClass.File_Formats.Version7.QuestionFile> Items { get; set; } = new List<Simulator.DataClass.File_Formats.Version7.QuestionFile>();
        /// <summary>
        /// Registry of identifiers.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Simulator.ServiceClasses.GuidRegistry Registry = new Simulator.ServiceClasses.GuidRegistry();
        #endregion
        #region V7 group "V10"

        /// <summary>
        /// Create a collection of sections.
        /// </summary>
        /// <returns>
        /// Return a collection of sections.
        /// </returns>
        internal System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection> BuildPageList(Simulator.ServiceClasses.GuidRegistry guidRegistry)
        {
            // Each call returns a fresh collection that shares no list with this document.
            System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection> sections = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection>();
            // The file's section order is kept; no sections give an empty collection.
            foreach (Simulator.DataClass.File_Formats.Version7.SectionFile section in this.Sections)
            {
                // Writes the identifier that the supplied registry returns for the section's file
                // Id into Key, so later code that reads Key sees that value only after this call.
                // The document's own Registry field is not used here.
                section.Key = guidRegistry.GetSectionId(section.Id);
                // The new entry reuses Key as its Id and starts with a Counter of 0.
                sections.Add(
                    new Simulator.DataClasses.ExamSection
                    {
                        Id = section.Key,
                        Counter = 0,
                        Name = section.Name
                    });
            }
            // The result has as many entries as Sections, e.g. two sections give two entries.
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
            // This throws a NullReferenceException if TestInfo was never set. Date maps to
            // ExamDate and PassingScore maps to Counter.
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
