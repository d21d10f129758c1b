/*
 * Describes one image of the older file format, whose imageDump field holds either a path to an
 * image file or Base64 image data. Setting that field also recomputes Hash from the string.
 * GetImage first returns an image set through SetImage, then tries the file on disk, then falls
 * back to Base64 decoding.
 */
using Newtonsoft.Json;
using Simulator.ServiceClasses;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Simulator.DataClass.File_Formats.Version6
{
    public class ImageResource
    {
        [JsonProperty(PropertyName = "imageHash")]
        public string Hash { get; set; }
        [JsonProperty(PropertyName = "imageName")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "imageID")]
        public int ImageId { get; set; }
        private BitmapImage _image;
        [JsonIgnore]
        public Guid Key { get; set; }
        [JsonProperty(PropertyName = "imageDump")]
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                // Hash is computed from the string itself, not from image bytes, so the same
                // picture stored under two different paths gets different hashes.
                Hash = ValueConverter.Md5Hex(value);
                _filePath = value;
            }
        }
        private string _filePath = "";
        public ImageResource()
        {
        }
        ~ImageResource()
        {
            Parent = null;
            _image = null;
        }
        public BitmapImage GetImage()
        {
            // An image loaded here is not cached, so without SetImage every call loads or decodes
            // the image again.
            if (_image != null) return _image;
            else if (File.Exists(FilePath)) return new BitmapImage(new Uri(Path.GetFullPath(FilePath)));
            else return ValueConverter.Base64ToBitmap(FilePath);
        }
        public void SetImage(BitmapImage image) { _image = image; }
        public object Image { get { return GetImage(); } }
        public ImageResource Parent { get; set; }
    }
}
