/*
 * Holds a numbered caption together with an in-memory thumbnail bitmap.
 */
using System;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class PreviewRecord
    {
        public System.Windows.Media.Imaging.BitmapImage Thumbnail { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d0")] public int Number { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "d1")] public string Caption { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid Uid { get; set; }
        public PreviewRecord()
        {
            Thumbnail = null;
            Caption = "";
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one leaves Caption null and Number zero.
        /// </summary>
        public PreviewRecord(System.Windows.Media.Imaging.BitmapImage thumbnail) { this.Thumbnail = thumbnail; }

        [Newtonsoft.Json.JsonIgnore] public object Payload { get; set; }
    }
}
