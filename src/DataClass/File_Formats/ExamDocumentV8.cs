using System.Collections.Generic;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats
{
    /// <summary>
    /// Test file in format version 8.
    /// </summary>
    public class ExamDocumentV8
    {
        /// <summary>
        /// Information about the test.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "testInfo")]
        public Simulator.DataClass.File_Formats.Version8.ExamInfo TestInfo = null;
        /// <summary>
        /// Standards for the assessment.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "examsInfo")]
        public List<Simulator.DataClass.File_Formats.Version8.ExamDto> Exams = new List<Simulator.DataClass.File_Formats.Version8.ExamDto>();
        /// <summary>
        /// The list of sections.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "sections")]
        public List<Simulator.DataClass.File_Formats.Version8.SectionDto> Sections = new List<Simulator.DataClass.File_Formats.Version8.SectionDto>();
        /// <summary>
        /// Questions.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<Simulator.DataClass.File_Formats.Version8.QuestionDto> Items { get; set; } = new List<Simulator.DataClass.File_Formats.Version8.QuestionDto>();
        /// <summary>
        /// Registry of identifiers.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Simulator.ServiceClasses.GuidRegistry Registry = new Simulator.ServiceClasses.GuidRegistry();

        /// <summary>
        /// Create a collection of sections.
        /// </summary>
        /// <returns>
        /// Return a collection of sections.
        /// </returns>
        internal System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection> BuildPageList(Simulator.ServiceClasses.GuidRegistry guidRegistry)
        {
            System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection> sections = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection>();
            foreach (Simulator.DataClass.File_Formats.Version8.SectionDto section in this.Sections)
            {
                // The Guid from the registry is stored on Key so that later conversion steps using
                // the same registry resolve this section's integer id to the same Guid.
                section.MappedId = guidRegistry.GetSectionId(section.Id);
                // Counter starts at zero; sections keep the order they have in the file.
                sections.Add(
                    new Simulator.DataClasses.ExamSection
                    {
                        Id = section.MappedId,
                        Counter = 0,
                        Name = section.Name
                    });
            }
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
            // PassingScore is carried in Counter and Date in ExamDate, matching the version 6 and
            // 7 mappings; TestInfo is null unless the file supplied it, in which case this throws.
            return new Simulator.DataClasses.Exam()
            {
                Name = this.TestInfo.Name,
                Number = this.TestInfo.Number,
                TestVersion = this.TestInfo.TestVersion,
                TimeLimitMinutes = this.TestInfo.TimeLimitMinutes,
                Author = this.TestInfo.Author,
                Description = this.TestInfo.Description,
                ExamDate = this.TestInfo.ExamDate,
                Counter = this.TestInfo.PassingScore
            };
        }
    }
}
