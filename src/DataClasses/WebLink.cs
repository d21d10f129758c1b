/*
 * Titled web address read from and written to JSON under "title" and "url".
 */
using Newtonsoft.Json;

namespace Simulator.DataClasses
{
    public class WebLink
    {
        #region rule = "^.{1,}$"

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        #endregion

        #region rule = "^((http|ftp|https):\\/\\/)?(www.)?(?!.*(http|ftp|https|www.))[a-zA-Z0-9_-]+(\\.[a-z]+){1,6}(\\/(.)*)?((#|\\?)(.)*)?$"

        /// <summary>
        /// Both properties stay null until set, since no initializer or constructor gives them a
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        #endregion
    }


}
