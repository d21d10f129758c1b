using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats
{
    /// <summary>
    /// The File Format V11.
    /// </summary>
    public class ExamDocument
    {
        #region V11 group "V11"
        /// <summary>
        /// Returns the given string unchanged.
        /// </summary>
        /// <param name="_l">
        /// The string.
        /// </param>
        /// <returns>
        /// As the value of its own argument.
        /// </returns>
        static string _L(string _l)
        {
            // Used as a pass-through so callers can wrap strings without changing their value.
            return _l;
        }
        /// <summary>
        /// Create a collection of sections.
        /// </summary>
        /// <returns>
        /// Return a collection of sections.
        /// </returns>
        internal System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection> BuildPageList()
        {
            // Each call builds a new collection, so changes to it do not alter Sections.
            System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection> sections = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClasses.ExamSection>();
            // Section identifiers are taken as stored, unlike the older formats, which map integer
            // ids to Guids through a registry.
            foreach (Simulator.DataClass.File_Formats.Version11.ReferenceLink section in this.Sections)
            {
                // Counter always starts at zero here; nothing in this method counts the questions
                // of a section.
                sections.Add(
                    new Simulator.DataClasses.ExamSection
                    {
                        Id = section.Id,
                        Counter = 0,
                        Name = section.Title
                    });
            }
            return sections;
        }
        /// <summary>
        /// Finds the section with the given identifier, else the default section, which is created when missing.
        /// </summary>
        /// <param name="sectionId">
        /// The identifier of an edited section.
        /// </param>
        /// <returns>
        /// Returns the section with the given identifier, otherwise the default section.
        /// </returns>
        public Simulator.DataClass.File_Formats.Version11.ReferenceLink FindOrCreateSection(System.Guid sectionId)
        {
            // An exact identifier match wins over the default section, even if that section is
            // titled as the default.
            Simulator.DataClass.File_Formats.Version11.ReferenceLink section = this.Sections.FirstOrDefault(x => x.Id == sectionId);
            if (section == null)
            {
                // The default section is recognised by its title alone, compared with the current
                // resource text, so a file saved under another UI language may not match and a
                // second default section gets created.
                section = this.Sections.FirstOrDefault(x => x.Title == Simulator.Properties.Resources.Text_DefaultSection);
                if (section == null)
                {
                    // The new default section reuses the requested identifier, so a later lookup
                    // with the same sectionId finds it directly.
                    section = new Simulator.DataClass.File_Formats.Version11.ReferenceLink
                    {
                        Id = sectionId,
                        Title = Simulator.Properties.Resources.Text_DefaultSection,
                        Source = null
                    };
                    // This mutates Sections as a side effect of a lookup; calling it with an
                    // unknown id on a file without a default section adds exactly one entry.
                    this.Sections.Add(section);
                }
            }
            return section;
        }
        /// <summary>
        /// Creates the exam model from the test information.
        /// </summary>
        /// <returns>
        /// Return the exam model.
        /// </returns>
        internal Simulator.DataClasses.Exam ToTestInfoModel()
        {
            // Fields are mapped by position rather than by name: Height becomes the time limit,
            // Width the counter, Url the description and Category the exam date. Renaming either
            // side must keep this pairing. TestInfo must be non-null.
            return new Simulator.DataClasses.Exam()
            {
                Name = this.TestInfo.Title,
                Number = this.TestInfo.Description,
                TestVersion = this.TestInfo.Publisher,
                TimeLimitMinutes = this.TestInfo.Height,
                Author = this.TestInfo.Language,
                Description = this.TestInfo.Url,
                ExamDate = this.TestInfo.Category,
                Counter = this.TestInfo.Width
            };
        }
        /// <summary>
        /// Find the item.
        /// </summary>
        /// <param name="itemId">
        /// Identifier of an item.
        /// </param>
        /// <returns>
        /// Return the item found, or null.
        /// </returns>
        public Simulator.DataClass.File_Formats.Version11.ArticleDocument FindItemById(System.Guid itemId)
        {
            // Returns null when no item matches; with duplicate identifiers the first in file
            // order is returned.
            return this.Items.FirstOrDefault(x => x.Id == itemId);
        }
        /// <summary>
        /// Returns whether an image is in use.
        /// </summary>
        internal bool ReferencesImage(Simulator.DataClasses.ImageAsset image)
        {
            // The image is referenced by an inline marker built from its Guid, for example
            // "[@_img_" + id + "_@]"; the default Guid format with hyphens must match what was
            // written into the text.
            string marker = "[@_img_" + image.Id.ToString() + "_@]";
            // IndexOf without a StringComparison uses culture-sensitive comparison; the test
            // description is checked before questions and items, and a null Url throws here.
            if (-1 != this.TestInfo.Url.IndexOf(marker))
                return true;
            foreach (Simulator.DataClass.File_Formats.Version11.SectionNode question in this.Questions)
            {
                if (question.ContainsImage(image))
                    return true;
            }
            foreach (Simulator.DataClass.File_Formats.Version11.ArticleDocument item in this.Items)
            {
                if (item.ContainsImage(image))
                    return true;
            }
            // False only after the description, every question and every item have been checked;
            // Notes, Exams and Annotations are not searched.
            return false;
        }
        /// <summary>
        /// Information about the test.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "d0")]
        public Simulator.DataClass.File_Formats.Version11.ItemDetails TestInfo = null;
        /// <summary>
        /// Items.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "d1")]
        public System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.ArticleDocument> Items = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.ArticleDocument>();
        /// <summary>
        /// Resources.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "d2")]
        public System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.ThumbnailItem> Notes = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.ThumbnailItem>();
        /// <summary>
        /// Grading standards.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "d3")]
        public ObservableCollection<Simulator.DataClass.File_Formats.Version11.SceneEntry> Exams = new ObservableCollection<Simulator.DataClass.File_Formats.Version11.SceneEntry>();
        /// <summary>
        /// The questions on the test created.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "d4")]
        public System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.SectionNode> Questions = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.SectionNode>();
        /// <summary>
        /// Annotations.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "d5")]
        public System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.FolderEntry> Annotations = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.FolderEntry>();
        /// <summary>
        /// List of the sections created.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "d6")]
        public System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.ReferenceLink> Sections = new System.Collections.ObjectModel.ObservableCollection<Simulator.DataClass.File_Formats.Version11.ReferenceLink>();
        #endregion
    }
}
