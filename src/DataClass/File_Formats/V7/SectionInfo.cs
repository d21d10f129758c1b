/*
 * Deserialized exam-section record for this format; getDataSection copies name and counter into an
 * ExamSection. The Guid, which never comes from JSON, supplies the Id and must be assigned first;
 * the integer id is not used.
 */
using Newtonsoft.Json;
using System;

namespace Simulator.DataClass.File_Formats.V7
{
    public class SectionInfo
    {
        [JsonProperty(PropertyName = "id")]
        public int id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }

        [JsonProperty(PropertyName = "counter")]
        public int sectionCounter { get; set; }

        [JsonIgnore]
        public Guid sectionGuid { get; set; }

        internal DataClasses.ExamSection getDataSection()
        {
            return new DataClasses.ExamSection
            {
                Counter = sectionCounter,
                Id = sectionGuid,
                Name = name
            };
        }
    }
}
