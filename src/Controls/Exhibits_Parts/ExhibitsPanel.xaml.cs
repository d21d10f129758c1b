/*
 * Shows the images of an ImageCollection taken from the control's DataContext and tracks one
 * selected picture. When the DataContext changes, the view model refills Exhibits by looking up
 * each id in ImageStore. If nothing is selected yet, the first exhibit's picture becomes the
 * selection. Clicking a Border selects the ImageAsset held in its Tag.
 */
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Simulator.Controls.Exhibits_Parts
{
	public partial class ExhibitsPanel : UserControl
	{
		public ExhibitViewModel ViewModel { get; set; } = new ExhibitViewModel();

		public ExhibitsPanel()
		{
			InitializeComponent();
			// The inner grid binds to the view model, while the control's own DataContext stays
			// the ImageCollection that feeds LoadExhibits.
			RootGrid.DataContext = ViewModel;
		}
		private void ExhibitBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if ((sender as Border)?.Tag is ImageAsset image)
				ViewModel.SelectedImage = image.Picture;
		}
		private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ViewModel.LoadExhibits(this.DataContext as ImageCollection);

			// An earlier selection is kept when the collection changes, even if the new collection
			// lacks that picture.
			if (ViewModel.SelectedImage is null)
				if (ViewModel.Exhibits != null && ViewModel.Exhibits.Count > 0)
				{
					var image = ViewModel.Exhibits.FirstOrDefault();
					if (image != null)
					{
						ViewModel.SelectedImage = image.Picture;
					}
				}
		}

		public class ExhibitViewModel : ObservableBase
		{
			public ObservableCollection<ImageAsset> Exhibits
			{
				get => exhibits;
				set => SetProperty(ref exhibits, value);
			}
			ObservableCollection<ImageAsset> exhibits = new ObservableCollection<ImageAsset>();
			public BitmapImage SelectedImage
			{
				get => selectedImage;
				set => SetProperty(ref selectedImage, value);
			}
			BitmapImage selectedImage = null;

			public void LoadExhibits(ImageCollection collection)
			{
				// The same ObservableCollection is cleared and refilled rather than replaced, so
				// existing bindings get change notifications. A null collection leaves it empty.
				Exhibits.Clear();
				if (collection != null)
				{
					foreach (var guid in collection.ImageIds)
					{
						Exhibits.Add(ImageStore.GetImage(guid));
					}
				}
			}
		}
	}
}
