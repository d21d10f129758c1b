/*
 * Holds one case-study entry of the older file format and turns it into an Assessment. The
 * Assessment's Guid comes from the shared GuidRegistry, keyed by the record's integer id.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using System;
using System.Collections.Generic;

namespace Simulator.DataClass.File_Formats.Version6
{
    public class CaseStudyRecord
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "testId")]
        public int TestId { get; set; }
        [JsonProperty(PropertyName = "caseStudy")]
        public string CaseStudyText { get; set; }
        [JsonProperty(PropertyName = "questions")]
        public List<int> QuestionIds { get; set; } = new List<int>();
        [JsonProperty(PropertyName = "cases")]
        public List<CaseStudyPage> Cases { get; set; } = new List<CaseStudyPage>();
        [JsonIgnore]
        public Guid Key { get; set; }
        public CaseStudyRecord()
        {
            // Json.NET runs this constructor first, so fields missing from the file stay empty
            // strings or zero rather than null.
            Id = 0;
            Name = "";
            TestId = 0;
            CaseStudyText = "";
        }
        internal Assessment ToModel(GuidRegistry registry)
        {
            // The looked-up Guid is also stored in Key, which is never read from JSON.
            Key = registry.GetExamId(Id);
            Assessment assessment = new Assessment
            {
                Id = Key,
                Name = Name
            };
            return assessment;
        }
    }
}
