/*
 * Pairs a bitmap thumbnail with a caption and id, giving each thumbnail built from an image a
 * fresh Guid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Windows.Media.Imaging;

namespace Simulator.DataClass.File_Formats.Version11
{
    public class ThumbnailItem
    {
        public BitmapImage Thumbnail { get; set; }
        [JsonProperty(PropertyName = "d1")]
        public string Caption { get; set; }
        [JsonProperty(PropertyName = "d2")]
        public Guid Id { get; set; }

        public ThumbnailItem()
        {
            this.Thumbnail = null;
            this.Caption = "";
        }


        /// <summary>
        /// Caption is not set here and stays null, unlike in the parameterless constructor, which
        /// sets it to an empty string.
        /// </summary>
        public ThumbnailItem(BitmapImage thumbnail)
        {
            this.Thumbnail = thumbnail;
            this.Id = Guid.NewGuid();
        }


        [JsonIgnore]
        public object Source { get; set; }
    }
}
