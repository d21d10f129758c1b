/*
 * Holds a numbered, titled record with two integer index lists and converts it into an Assessment
 * model. ToModel sets Uid to the registry's exam id for Number and builds the Assessment from that
 * id and the Title only, so neither index list is copied.
 */
using System;
using System.Collections.ObjectModel;

using Simulator.DataClasses;
using Simulator.ServiceClasses;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class SceneRecord
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "d0")] public int Number { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d1")] public string Title { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d2")] public ObservableCollection<int> PrimaryIndices { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d3")] public ObservableCollection<int> SecondaryIndices { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid Uid { get; set; }
        /// <summary>
        /// Both lists start empty, so JSON lacking "d2" or "d3" still yields usable collections
        /// rather than nulls.
        /// </summary>
        public SceneRecord()
        {
            Number = 0;
            Title = "";
            PrimaryIndices = new ObservableCollection<int>();
            SecondaryIndices = new ObservableCollection<int>();
        }
        internal Simulator.DataClasses.Assessment ToModel(GuidRegistry registry)
        {
            // Uid is overwritten on each call with whatever the registry returns for Number.
            Uid = registry.GetExamId(Number);
            Simulator.DataClasses.Assessment assessment = new Simulator.DataClasses.Assessment { Id = Uid, Name = Title };
            return assessment;
        }

        [Newtonsoft.Json.JsonIgnore] public object Payload { get; set; }
    }
}
