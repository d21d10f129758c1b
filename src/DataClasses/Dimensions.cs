/*
 * Plain integer width and height pair.
 */
namespace Simulator.DataClasses
{
    public class Dimensions
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
