/*
 * Holds a single settable double width, first given through the constructor.
 */
using System.Windows;

namespace Simulator.ServiceClasses.XAML2HTML
{
    class WidthContainer
    {
        public double Width { get; set; }
        public WidthContainer(double dWidth)
        {
            Width = dWidth;
        }
    }
}
