/*
 * Holds a question group's id and title for JSON storage, built from a QuestionGroup and turned
 * back into one by ToRecord.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class FolderEntry
    {
        [JsonProperty(PropertyName = "d0")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d2")]
        public ObservableCollection<Guid> RelatedIds { get; set; } = new ObservableCollection<Guid>();

        public FolderEntry()
        {
            this.Title = "";
        }

        public FolderEntry(Simulator.DataClasses.QuestionGroup group)
        {
            this.Id = group.Id;
            this.Title = group.Title;

            this.Source = group;
        }

        /// <summary>
        /// Only Id and Title round-trip; RelatedIds is neither filled by the group constructor nor
        /// read here, and Source is not consulted.
        /// </summary>
        internal DataClasses.QuestionGroup ToRecord()
        {
            return new DataClasses.QuestionGroup
            {
                Id = this.Id,
                Title = this.Title
            };
        }


        [JsonIgnore]
        public object Source { get; set; }
    }
}
