/*
 * Stores a content group with its child items, image ids and related ids in a JSON form with short
 * keys. ToRecord rebuilds a ContentGroup by converting each CaseItem child and copying the image
 * ids. ContainsImage searches the summary text, then the id list, then each child.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class SectionNode
    {
        [JsonProperty(PropertyName = "d0")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d2")]
        public string Summary { get; set; }
        [JsonProperty(PropertyName = "d3")]
        public int Limit { get; set; }
        [JsonProperty(PropertyName = "d4")]
        public ObservableCollection<CaseItem> Children { get; set; } = new ObservableCollection<CaseItem>();
        [JsonProperty(PropertyName = "d5")]
        public ObservableCollection<Guid> ItemIds { get; set; } = new ObservableCollection<Guid>();
        [JsonProperty(PropertyName = "d6")]
        public ObservableCollection<Guid> RelatedIds { get; set; } = new ObservableCollection<Guid>();

        public SectionNode()
        {
            this.Summary = "";
            this.Title = "";
            // Limit defaults to 20; ToRecord carries neither it nor RelatedIds into the
            // ContentGroup.
            this.Limit = 20;
        }


        internal Simulator.DataClasses.ContentGroup ToRecord()
        {
            Simulator.DataClasses.ContentGroup group = new Simulator.DataClasses.ContentGroup
            {
                Id = this.Id,
                Content = this.Summary,
                Title = this.Title
            };
            foreach (CaseItem child in this.Children)
            {
                // Children keep their order, and each one is converted by CaseItem.ToModel.
                group.Items.Add(child.ToModel());
            }

            foreach (Guid itemId in this.ItemIds)
            {
                // ItemIds go into the group's Options.ImageIds, not into Items.
                group.Options.ImageIds.Add(itemId);
            }

            return group;
        }


        internal bool ContainsImage(Simulator.DataClasses.ImageAsset image)
        {
            // The token wraps the image's Guid string between fixed markers and is searched for in
            // Summary only; Title is not searched.
            string imgTemp = "[@_img_" + image.Id.ToString() + "_@]";

            if (-1 != this.Summary.IndexOf(imgTemp))
                return true;
            else
            {
                // FirstOrDefault yields default(Guid) when no id matches, so that value counts as
                // not found.
                var foundId = this.ItemIds.FirstOrDefault(x => x == image.Id);
                if (default(Guid) != foundId)
                    return true;
                else
                {
                    // Children are checked in order, and the loop returns on the first one whose
                    // HasImage is true; an empty Children gives false.
                    foreach (CaseItem child in this.Children)
                    {
                        if (child.HasImage(image))
                            return true;
                    }
                    return false;
                }
            }

        }

        [JsonIgnore]
        public object Source { get; set; }
    }
}
