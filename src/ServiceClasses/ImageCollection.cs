using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Simulator.DataClasses;

namespace Simulator.ServiceClasses
{
    /// <summary>
    /// Holds only GUIDs, while the bitmaps live in ImageStore. Removing or clearing here leaves the
    /// store untouched.
    /// </summary>
    public class ImageCollection
    {
        //GUID de cada imagen registrada en el almacén de imágenes
        public List<System.Guid> ImageIds { get; set; } = new List<System.Guid>();

        public void AddImage(BitmapImage image)
        {
			//Registrar la imagen en el almacén
			System.Guid guid = ImageStore.Add(image);
			ImageIds.Add(guid); //Insertar el GUID de la imagen
		}
		
        /// <summary>
        /// An index out of range gives null, while RemoveImageAt would throw for the same index.
        /// </summary>
        public BitmapImage GetImage(int index)
		{
			//Fuera de rango no hay imagen
			if (index < 0 || index >= ImageIds.Count) return null;
			//Obtener la imagen dado el índice
            return ImageStore.GetBitmap(ImageIds[index]);
		}

		public int ImageCount
		{
			get { return ImageIds.Count; }
		}
		
        public void RemoveImageAt(int index)
		{
            ImageIds.RemoveAt(index);
		}

        public void ClearImages()
        {
            ImageIds.Clear();
        }

        internal List<BitmapImage> ToBitmapList()
        {
            List<BitmapImage> bitmaps = new List<BitmapImage>();

            //Recorre la colección de GUID
            foreach(var imageId in ImageIds)
            {
                // Ids the store does not return are skipped. The list can then be shorter than
                // ImageCount, and its positions need not match the indexes.
                var asset = ImageStore.GetImage(imageId); //Obtiene la imagen registrada
                if (asset != null)
                    bitmaps.Add(asset.Picture); //Agrega a la colección
            }

            return bitmaps;
        }
    }
}
