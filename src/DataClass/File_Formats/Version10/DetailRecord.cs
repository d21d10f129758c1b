/*
 * Holds one record of the Version10 file format as flat JSON fields keyed "d0" to "d11", which
 * Newtonsoft.Json reads and writes; Uid and Payload are excluded from JSON and exist only in
 * memory. The constructor sets every string to empty and every integer to zero, so a record read
 * from JSON that lacks some keys keeps those defaults rather than nulls.
 */
using System;

using Simulator.ServiceClasses;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class DetailRecord
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "d0")] public int Number { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d1")] public string Title { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d2")] public string Heading { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d3")] public int Level { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d4")] public int Priority { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d5")] public string FirstLabel { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d6")] public string SecondLabel { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d7")] public string ThirdLabel { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d8")] public string FourthLabel { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d9")] public string FifthLabel { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d10")] public string SixthLabel { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d11")] public string SeventhLabel { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid Uid { get; set; }
        public DetailRecord()
        {
            Number = 0;
            // The chained assignment gives all nine string properties the same empty value in one
            // statement.
            Title = Heading = SecondLabel = FirstLabel = ThirdLabel = FourthLabel = FifthLabel = SixthLabel = SeventhLabel = "";
            Level = Priority = 0;
        }

        /// <summary>
        /// Holds any in-memory object alongside the record and is never written to or read from
        /// JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public object Payload { get; set; }
    }
}
