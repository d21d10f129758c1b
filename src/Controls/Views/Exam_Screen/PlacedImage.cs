using System.Windows.Controls;
using System.Windows.Media;
using Simulator.DataClasses;

namespace Simulator.Controls.Views.Exam_Screen
{
    /// <summary>
    /// A piece of the question image on the drag-and-drop canvas: it shows its crop and stands
    /// where its bounds say.
    /// </summary>
    public abstract class PlacedImage : Border
    {
        public Image image = new Image { Stretch = Stretch.Fill };

        /// <summary>
        /// Its rectangle in the answer markup, which identifies it.
        /// </summary>
        public DoubleRect markupRect;

        private DoubleRect bounds;

        protected PlacedImage(DoubleRect rect)
        {
            markupRect = new DoubleRect(rect);
            Child = image;
            BorderThickness = new System.Windows.Thickness(1);
            Bounds = rect;
        }

        /// <summary>
        /// Its place on the canvas; setting it moves and sizes the element.
        /// </summary>
        public DoubleRect Bounds
        {
            get => bounds;
            set
            {
                bounds = new DoubleRect(value);
                Canvas.SetLeft(this, bounds.X);
                Canvas.SetTop(this, bounds.Y);
                Width = bounds.WidthValue;
                Height = bounds.HeightValue;
            }
        }
    }

    /// <summary>
    /// A tile to drag: in the bank (normal) or placed on a region (animation).
    /// </summary>
    public class AnswerTile : PlacedImage
    {
        public enum TileState { normal, animation }

        public TileState state = TileState.normal;

        public AnswerTile(DoubleRect rect) : base(rect)
        {
            BorderBrush = Brushes.SteelBlue;
        }
    }

    /// <summary>
    /// A region a tile can be dropped on.
    /// </summary>
    public class RegionImage : PlacedImage
    {
        public RegionImage(DoubleRect rect) : base(rect)
        {
            BorderBrush = Brushes.Gray;
        }

        /// <summary>
        /// Highlights the region while a dragged tile is over it.
        /// </summary>
        public void Highlight(bool on)
        {
            BorderBrush = on ? Brushes.Orange : Brushes.Gray;
            BorderThickness = new System.Windows.Thickness(on ? 3 : 1);
        }
    }
}
