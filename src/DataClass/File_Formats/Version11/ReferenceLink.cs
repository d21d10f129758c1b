/*
 * Stores an exam section's id and title, and lazily produces a single ExamSection for them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class ReferenceLink
    {
        [JsonProperty(PropertyName = "d0")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public string Title { get; set; }

        public ReferenceLink()
        {
            this.Title = "";
        }


        /// <summary>
        /// The first call builds an ExamSection from Id and Title and caches it in Source; later
        /// calls return that same instance, so later changes to Id or Title are not reflected. A
        /// Source of another type is replaced.
        /// </summary>
        public Simulator.DataClasses.ExamSection ToLinkData()
        {
            if (this.Source != null && this.Source is Simulator.DataClasses.ExamSection)
                return this.Source as Simulator.DataClasses.ExamSection;
            else
            {
                this.Source = new Simulator.DataClasses.ExamSection
                {
                    Id = this.Id,
                    Name = this.Title
                };
                return this.Source as Simulator.DataClasses.ExamSection;
            }
        }


        [JsonIgnore]
        public object Source { get; set; }
    }
}
