/*
 * Stores a group record's serialized fields and its CaseNode entries, and converts the record into
 * a ContentGroup model. ToModel first asks the registry for the Guid that belongs to Number and
 * keeps it in Uid, then converts each entry with CaseNode.ToModel and adds the results in list
 * order. Indices, Values and Capacity are serialized but not read by the conversion.
 */
using System;
using System.Collections.Generic;

using Simulator.DataClasses;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class GroupRecord
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "d0")] public int Number { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d1")] public string Title { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d2")] public string Summary { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d3")] public int Capacity { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid Uid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d4")] public List<CaseNode> Entries { get; set; } = new List<CaseNode>();
        [Newtonsoft.Json.JsonProperty(PropertyName = "d5")] public List<int> Indices { get; set; } = new List<int>();
        [Newtonsoft.Json.JsonProperty(PropertyName = "d6")] public List<int> Values { get; set; } = new List<int>();
        public GroupRecord()
        {
            Number = 0;
            Summary = Title = "";
            // Capacity starts at 20, so JSON without the "d3" key yields 20 rather than zero.
            Capacity = 20;
        }
        internal Simulator.DataClasses.ContentGroup ToModel(Simulator.ServiceClasses.GuidRegistry registry)
        {
            // Calling ToModel overwrites Uid with the registry's id for Number, so Uid is only
            // meaningful after conversion.
            Uid = registry.GetTestletId(Number);
            Simulator.DataClasses.ContentGroup group = new Simulator.DataClasses.ContentGroup { Id = Uid, Content = Summary, Title = Title };
            foreach (CaseNode caseNode in Entries)
            {
                group.Items.Add(caseNode.ToModel());
            }
            return group;
        }

        [Newtonsoft.Json.JsonIgnore] public object Payload { get; set; }
    }
}
