/*
 * Keeps a numbered, titled record and lazily builds one ExamSection model for it. GetModel returns
 * the ExamSection already held in Payload, or otherwise creates one from Uid and Title, stores it
 * in Payload and returns it.
 */
using System;

using Simulator.DataClasses;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class LinkRecord
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "d0")] public int Number { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d1")] public string Title { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid Uid { get; set; }
        public LinkRecord() { Number = 0; Title = ""; }
        public Simulator.DataClasses.ExamSection GetModel()
        {
            // Once created, the same instance is returned on later calls; a Payload of any other
            // type is replaced.
            if (Payload != null && Payload is Simulator.DataClasses.ExamSection) return Payload as Simulator.DataClasses.ExamSection;
            else
            {
                Payload = new Simulator.DataClasses.ExamSection { Id = Uid, Name = Title };
                return Payload as Simulator.DataClasses.ExamSection;
            }
        }
        [Newtonsoft.Json.JsonIgnore] public object Payload { get; set; }
    }
}
