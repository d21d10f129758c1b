/*
 * Stores an assessment's id and name for JSON storage, converting from an Assessment and back via
 * ToRecord.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class SceneEntry
    {
        [JsonProperty(PropertyName = "d0")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d2")]
        public ObservableCollection<Guid> ChildIds { get; set; } = new ObservableCollection<Guid>();
        [JsonProperty(PropertyName = "d3")]
        public ObservableCollection<Guid> RelatedIds { get; set; } = new ObservableCollection<Guid>();

        public SceneEntry()
        {
            this.Title = "";
        }

        /// <summary>
        /// Id is copied rather than regenerated, so a round trip keeps the assessment's identity.
        /// </summary>
        public SceneEntry(Simulator.DataClasses.Assessment assessment)
        {
            this.Id = assessment.Id;
            this.Title = assessment.Name;

            this.Source = assessment;
        }


        [JsonIgnore]
        public object Source { get; set; }

        /// <summary>
        /// Creates a new Assessment from Id and Title only; the Source object is not reused.
        /// </summary>
        internal DataClasses.Assessment ToRecord()
        {
            return new DataClasses.Assessment { Id = this.Id, Name = this.Title };
        }
    }
}
