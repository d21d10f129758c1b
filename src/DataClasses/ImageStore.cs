using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Simulator.DataClasses
{
    /// <summary>
    /// The images of the loaded exam, each under its own Guid; an import clears it first.
    /// </summary>
    public static class ImageStore
    {
        public static List<ImageAsset> listOfResources = new List<ImageAsset>();

        public static void clear() => listOfResources.Clear();

        public static Guid Add(BitmapImage image) => Add(image, Guid.NewGuid());

        public static Guid Add(BitmapImage image, Guid id)
        {
            listOfResources.RemoveAll(x => x.Id == id);
            listOfResources.Add(new ImageAsset { Id = id, Picture = image });
            return id;
        }

        public static ImageAsset GetImage(Guid id) => listOfResources.FirstOrDefault(x => x.Id == id);

        public static BitmapImage GetBitmap(Guid id) => GetImage(id)?.Picture;
    }
}
