/*
 * Holds a titled list of integer values and maps to and from a QuestionGroup model using the title
 * alone.
 */
using System;
using System.Collections.ObjectModel;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class ProfileRecord
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "d0")] public int Number { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d1")] public string Title { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d2")] public ObservableCollection<int> Values { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid Uid { get; set; }
        public ProfileRecord()
        {
            Number = 0;
            Title = "";
            Values = new ObservableCollection<int>();
        }
        /// <summary>
        /// Only the title is copied from the group; Values starts empty and Number stays zero.
        /// </summary>
        public ProfileRecord(Simulator.DataClasses.QuestionGroup group)
        {
            Title = group.Title;
            Values = new ObservableCollection<int>();
        }
        internal Simulator.DataClasses.QuestionGroup ToModel()
        {
            // A fresh random Guid is made on every call, so two calls produce groups with
            // different Ids and Uid keeps the last one.
            Uid = Guid.NewGuid();
            return new Simulator.DataClasses.QuestionGroup { Id = Uid, Title = Title };
        }

        [Newtonsoft.Json.JsonIgnore] public object Payload { get; set; }
    }
}
