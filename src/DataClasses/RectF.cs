/*
 * Axis-aligned rectangle of doubles, stored as a top-left origin plus width and height and
 * serialized to JSON under short keys, with point and rectangle containment tests and exact
 * equality.
 */
using System.Windows;

namespace Simulator.DataClasses
{
    public class RectF
    {
        private RectF coords;

        [Newtonsoft.Json.JsonProperty("d0")]
        public double X { get; set; }
        [Newtonsoft.Json.JsonProperty("d1")]
        public double Y { get; set; }
        [Newtonsoft.Json.JsonProperty("d2")]
        public double WidthValue { get; set; }
        [Newtonsoft.Json.JsonProperty("d3")]
        public double HeightValue { get; set; }

        // Конструктор
        public RectF()
        {
        }

        public RectF(double x, double y, double w, double h)
        {
            this.X = x;
            this.Y = y;
            this.WidthValue = w;
            this.HeightValue = h;
        }

        /// <summary>
        /// Copies the four values from another instance, so later edits to either do not affect the
        /// other.
        /// </summary>
        public RectF(RectF coords)
        {
            this.X = coords.X;
            this.Y = coords.Y;
            this.WidthValue = coords.WidthValue;
            this.HeightValue = coords.HeightValue;
        }

        #region Public Properties
        // Властивість CenterPoint
        internal Point CenterPoint
        {
            get
            {
                // Origin plus half the size: (0, 0, 10, 4) gives (5, 2).
                return new Point(X + WidthValue / 2, Y + HeightValue / 2);
            }
        }

        #endregion

        #region Public Methods
        // Методи для перевірки
        public bool contains(double x, double y)
        {
            // Half-open test: left and top edges count as inside, right and bottom do not, so (0,
            // 0, 10, 4) excludes x = 10, and zero width contains nothing.
            return x >= X && x < X + WidthValue
                    && y >= Y && y < Y + HeightValue;
        }

        internal bool contains(Point point)
        {
            return contains(point.X, point.Y);
        }

        public bool contains(RectF rect)
        {
            // Edges are inclusive here, so a rectangle contains itself.
            return X <= rect.X && Y <= rect.Y
                    && X + WidthValue >= rect.X + rect.WidthValue
                    && Y + HeightValue >= rect.Y + rect.HeightValue;
        }

        public bool isEquals(RectF rect)
        {
            // Exact floating-point comparison with no tolerance.
            return X == rect.X && Y == rect.Y
                    && WidthValue == rect.WidthValue && HeightValue == rect.HeightValue;
        }
        #endregion
    }
}
