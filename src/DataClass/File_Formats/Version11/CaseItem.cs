/*
 * Mirrors a ContentNode tree for JSON storage. The constructor walks a node and all of its
 * children recursively into CaseItems, and ToModel walks back the same way to build a new
 * ContentNode tree. Level travels as Order, and the kind enum travels as its integer value.
 * HasImage checks whether an image's inline marker appears in the body text.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;
using System.Collections.ObjectModel;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class CaseItem
    {
        [JsonProperty(PropertyName = "d0")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public string Body { get; set; }
        [JsonProperty(PropertyName = "d2")]
        public int Order { get; set; }
        [JsonProperty(PropertyName = "d3")]
        public int Kind { get; set; }
        [JsonProperty(PropertyName = "d4")]
        public ObservableCollection<CaseItem> Children { get; set; }
        public CaseItem()
        {
            // Json.NET runs this constructor before it fills the fields it finds, so any field
            // missing from the file keeps these defaults.
            Title = "";
            Body = "";
            Order = 0;
            Kind = 0;
            Children = new ObservableCollection<CaseItem>();
        }
        public CaseItem(ContentNode node)
        {
            Title = node.Title;
            Body = node.Content;
            Order = node.Level;
            // Stored as the enum's integer, so changing the order of ContentNode.CaseType members
            // changes what saved files mean when they are loaded again.
            Kind = (int)node.Kind;
            Children = new ObservableCollection<CaseItem>();
            foreach (ContentNode childNode in node.Children)
            {
                CaseItem child = new CaseItem(childNode);
                Children.Add(child);
            }
            Source = node;
        }
        internal ContentNode ToModel()
        {
            var node = new ContentNode
            {
                Title = Title,
                Content = Body,
                Level = Order,
                Kind = (ContentNode.CaseType)Kind,
                Children = new ObservableCollection<ContentNode>()
            };
            foreach (CaseItem child in Children)
            {
                node.Children.Add(child.ToModel());
            }
            return node;
        }
        /// <summary>
        /// Refers to the ContentNode this item was built from. It is not serialized, and ToModel
        /// does not set it.
        /// </summary>
        [JsonIgnore]
        public object Source { get; set; }
        internal bool HasImage(ImageAsset image)
        {
            // For an Id whose text is 7, the marker is [@_img_7_@], and any occurrence of it in
            // Body counts.
            string marker = "[@_img_" + image.Id.ToString() + "_@]";
            if (-1 != Body.IndexOf(marker)) return true;
            else return false;
        }
    }
}
