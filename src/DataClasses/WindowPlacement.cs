/*
 * Saved window bounds and display index, stored under the short JSON keys d0 and d1.
 */
using Newtonsoft.Json;
using System.Windows;

namespace Simulator.DataClasses
{
    public class WindowPlacement
    {
        [JsonProperty(PropertyName = "d0")]
        public Rect Bounds { get; set; }
        /// <summary>
        /// Defaults to 0 when the JSON has no d1 key.
        /// </summary>
        [JsonProperty(PropertyName = "d1")]
        public int DisplayIndex { get; set; } = 0;
    }
}
