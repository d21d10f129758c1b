/*
 * A named exam section with a selection flag and a counter; id, name and counter use lowercase
 * JSON keys.
 */
namespace Simulator.DataClasses {
    using Newtonsoft.Json;
    using System;

    public class ExamSection {
        /// <summary>
        /// New sections start selected, with an empty name and a zero counter.
        /// </summary>
        public ExamSection() {
            Counter = 0;
            Name = "";
            IsSelected = true;
        }
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        public bool IsSelected { get; set; }
   
        [JsonProperty(PropertyName = "counter")]
        public int Counter { get; set; }
    
    }
}
