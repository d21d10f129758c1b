/*
 * Captures an exam's descriptive fields for JSON storage, copying them one by one into properties
 * under short keys. The mapping does not follow the property names: for example Width takes the
 * exam's Counter, Height its TimeLimitMinutes and Url its Description. There is no conversion back
 * to an Exam here; Source keeps the exam the details were taken from.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class ItemDetails
    {
        [JsonProperty(PropertyName = "d0")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d2")]
        public string Description { get; set; }
        [JsonProperty(PropertyName = "d3")]
        public int Width { get; set; }
        [JsonProperty(PropertyName = "d4")]
        public int Height { get; set; }
        [JsonProperty(PropertyName = "d5")]
        public string Url { get; set; }
        [JsonProperty(PropertyName = "d6")]
        public string Author { get; set; }
        [JsonProperty(PropertyName = "d7")]
        public string Publisher { get; set; }
        [JsonProperty(PropertyName = "d8")]
        public string Category { get; set; }
        [JsonProperty(PropertyName = "d9")]
        public string Language { get; set; }
        [JsonProperty(PropertyName = "d10")]
        public string RangeStart { get; set; }
        [JsonProperty(PropertyName = "d11")]
        public string RangeEnd { get; set; }

        /// <summary>
        /// Every string starts empty and both numbers start at zero; Id keeps its default until it
        /// is set or deserialized.
        /// </summary>
        public ItemDetails()
        {
            this.Title = "";
            this.Description = "";
            this.Width = 0;
            this.Height = 0;
            this.Url = "";
            this.Author = "";
            this.Publisher = "";
            this.Category = "";
            this.Language = "";
            this.RangeStart = this.RangeEnd = "";
        }

        public ItemDetails(Simulator.DataClasses.Exam exam)
        {
            this.Id = exam.Id;
            this.Title = exam.Name;
            this.Description = exam.Number;
            this.Width = exam.Counter;
            this.Height = exam.TimeLimitMinutes;
            this.Url = exam.Description;
            this.Author = exam.FileName;
            this.Publisher = exam.TestVersion;
            this.Category = exam.ExamDate;
            this.Language = exam.Author;
            // The exam's public and private API keys are stored in RangeStart and RangeEnd, so
            // both are written out with the rest of the JSON.
            this.RangeStart = exam.ApiKey.PublicKey;
            this.RangeEnd = exam.ApiKey.PrivateKey;

            this.Source = exam;
        }


        [JsonIgnore]
        public object Source { get; set; }
    }
}
