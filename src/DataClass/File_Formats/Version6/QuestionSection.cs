/*
 * Holds one question section of the older file format and converts it to an ExamSection.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;
using System;

namespace Simulator.DataClass.File_Formats.Version6
{
    public class QuestionSection
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "counter")]
        public int Counter { get; set; }
        [JsonIgnore]
        public Guid Key { get; set; }
        /// <summary>
        /// Key is not read from JSON, so the caller must assign it first or the section gets
        /// Guid.Empty.
        /// </summary>
        internal ExamSection ToModel()
        {
            return new ExamSection
            {
                Counter = Counter,
                Id = Key,
                Name = Name
            };
        }
    }
}
