using System.Windows;
using Simulator.Properties;
using Simulator.DataClasses;
using static Simulator.Properties.Resources;

namespace Simulator.DataClass.File_Formats.Version8
{
    /// <summary>
    /// Section.
    /// </summary>
    public class Section
    {
        /// <summary>
        /// Title.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        /// <summary>
        /// Content.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "content")]
        public string Content { get; set; }
        /// <summary>
        /// Order.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "order")]
        public int Order { get; set; }
    }
}
