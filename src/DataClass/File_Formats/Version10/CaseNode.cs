/*
 * Mirrors a ContentNode tree as a JSON-serializable tree with short keys, and converts it back.
 * The ContentNode constructor copies the whole subtree recursively, and ToModel rebuilds a fresh
 * ContentNode tree the same way, keeping child order.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Simulator.DataClasses;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class CaseNode
    {
        /// <summary>
        /// Changing these key names changes the JSON keys, so previously written files would no
        /// longer map onto these properties.
        /// </summary>
        [JsonProperty(PropertyName = "d0")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "d1")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "d2")]
        public int Index { get; set; }

        [JsonProperty(PropertyName = "d3")]
        public int Type { get; set; }

        [JsonProperty(PropertyName = "d4")]
        public ObservableCollection<CaseNode> Children { get; set; }

        /// <summary>
        /// Parameterless constructor for deserialization; Source stays null here.
        /// </summary>
        public CaseNode()
        {
            Name = "";
            Label = "";
            Index = 0;
            Type = 0;
            Children = new ObservableCollection<CaseNode>();
        }

        public CaseNode(ContentNode node)
        {
            Name = node.Title;
            Label = node.Content;
            Index = node.Level;
            // The enum is stored as its integer; ToModel casts it back without checking that the
            // value is defined.
            Type = (int)node.Kind;
            Children = new ObservableCollection<CaseNode>();
            foreach (ContentNode child in node.Children)
            {
                var childNode = new CaseNode(child);
                Children.Add(childNode);
            }

            // Links to the originating node; JsonIgnore keeps it out of saved files.
            Source = node;
        }

        /// <summary>
        /// Builds new ContentNode objects rather than returning Source.
        /// </summary>
        internal ContentNode ToModel()
        {
            var model = new ContentNode
            {
                Title = Name,
                Content = Label,
                Level = Index,
                Kind = (ContentNode.CaseType)Type,
                Children = new ObservableCollection<ContentNode>()
            };
            foreach (CaseNode childNode in Children)
            {
                model.Children.Add(childNode.ToModel());
            }

            return model;
        }

        [JsonIgnore]
        public object Source { get; set; }
    }
}
