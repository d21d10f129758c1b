/*
 * Stores an axis-aligned rectangle as doubles under short JSON names d0 to d3, with a centre,
 * point and rectangle containment tests, and exact equality.
 */
using Newtonsoft.Json;
using System.Windows;

namespace Simulator.DataClasses
{
    public class DoubleRect
    {
        [JsonProperty(PropertyName = "d0")]
        public double X { get; set; }

        [JsonProperty(PropertyName = "d1")]
        public double Y { get; set; }

        [JsonProperty(PropertyName = "d2")]
        public double WidthValue { get; set; }

        [JsonProperty(PropertyName = "d3")]
        public double HeightValue { get; set; }

        public DoubleRect() { }

        public DoubleRect(double x, double y, double w, double h)
        {
            X = x;
            Y = y;
            WidthValue = w;
            HeightValue = h;
        }

        public DoubleRect(DoubleRect coords)
        {
            this.X = coords.X;
            this.Y = coords.Y;
            this.WidthValue = coords.WidthValue;
            this.HeightValue = coords.HeightValue;
        }

        /// <summary>
        /// X 2, Y 4, width 10, height 6 gives centre (7, 7).
        /// </summary>
        internal Point Center { get { return new Point(X + (WidthValue / 2), Y + (HeightValue / 2)); } }

        public bool contains(double x, double y)
        {
            // Half-open: for (0,0,10,10) the point (0,0) is inside but (10,5) is not.
            return x >= X && x < X + WidthValue && y >= Y && y < Y + HeightValue;
        }

        internal bool contains(Point point) { return contains(point.X, point.Y); }

        public bool contains(DoubleRect rect)
        {
            // Edges are inclusive here, so a rectangle contains an identical one.
            return X <= rect.X && Y <= rect.Y && (X + WidthValue >= rect.X + rect.WidthValue) && (Y + HeightValue >= rect.Y + rect.HeightValue);
        }

        public bool IsSameAs(DoubleRect other)
        {
            // Exact double comparison with no tolerance.
            return X == other.X && Y == other.Y && WidthValue == other.WidthValue && HeightValue == other.HeightValue;
        }
    }
}
