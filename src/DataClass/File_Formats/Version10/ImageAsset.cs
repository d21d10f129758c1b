/*
 * Keeps an image as a string in ImageDump, together with a hash of that string, and turns it into
 * a WPF BitmapImage on demand. Setting ImageDump always recomputes ImageHash through
 * ValueConverter.Md5Hex, including when the JSON is read, so the hash tracks the dump. LoadImage
 * prefers an image supplied through SetCachedImage, then treats ImageDump as a file path when that
 * file exists, and otherwise decodes it as Base64.
 */
using System;

using Simulator.ServiceClasses;

namespace Simulator.DataClass.File_Formats.Version10
{
    public class ImageAsset
    {
        private System.Windows.Media.Imaging.BitmapImage cachedImage;
        [Newtonsoft.Json.JsonProperty(PropertyName = "imageHash")] public string ImageHash { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "imageName")] public string ImageName { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "imageID")] public int ImageId { get; set; }
        [Newtonsoft.Json.JsonIgnore] public Guid Uid { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "imageDump")]
        public string ImageDump
        {
            get { return imageDump; }
            set
            {
                ImageHash = ValueConverter.Md5Hex(value);
                imageDump = value;
            }
        }
        public System.Windows.Media.Imaging.BitmapImage LoadImage()
        {
            // A bitmap built here is not stored in cachedImage, so each call creates a new image
            // unless SetCachedImage was called first.
            if (cachedImage != null) return cachedImage; else if (System.IO.File.Exists(ImageDump)) return new System.Windows.Media.Imaging.BitmapImage(new Uri(ImageDump)); else return ValueConverter.Base64ToBitmap(ImageDump);
        }
        public void SetCachedImage(System.Windows.Media.Imaging.BitmapImage image) { cachedImage = image; }
        /// <summary>
        /// Each read of Image runs LoadImage again.
        /// </summary>
        public object Image { get { return LoadImage(); } }
        public ImageAsset Parent { get; set; }
        private string imageDump = "";
        public ImageAsset() { }
        ~ImageAsset()
        {
            Parent = null;
            cachedImage = null;
        }
    }
}
