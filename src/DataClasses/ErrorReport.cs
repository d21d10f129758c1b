/*
 * Builds an error report from an exception as a JSON-mapped object with snake_case keys. The
 * constructor fills the OS name, the message, the extra info and a Dump holding the exception
 * chain. Product code, version, language and activation id stay empty strings until set elsewhere.
 */
using Simulator.ServiceClasses;
using Newtonsoft.Json;
namespace Simulator.DataClasses
{
    public class ErrorReport
    {
        #region properties
        #region rule = "^.{1,}$"

        [JsonProperty(PropertyName = "product_code_name")]
        public string ProductCodeName { get; set; } = "";

        #endregion

        #region rule = "^.{1,}$"

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; } = "";

        #endregion

        #region rule = "^.{1,}$"

        [JsonProperty(PropertyName = "lang")]
        public string Language { get; set; } = "";

        #endregion

        #region rule = "^.{1,}$"

        [JsonProperty(PropertyName = "activation_id")]
        public string ActivationId { get; set; } = "";

        #endregion

        #region rule = "^.{1,}$"

        [JsonProperty(PropertyName = "os")]
        public string OperatingSystemName { get; set; } = "";

        #endregion

        #region rule = "^.{1,}$"

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; } = "";

        #endregion

        #region rule = "^.{1,}$"

        [JsonProperty(PropertyName = "dump")]
        public string Dump { get; set; } = "";

        #endregion

        #region rule = "^.{1,1000}$"

        [JsonProperty(PropertyName = "add_info")]
        public string AddInfo { get; set; } = "";

        #endregion

        #endregion

        /// <summary>
        /// One entry of the Dump array, serialized with "message" and "stack" keys.
        /// </summary>
        public class ErrorDetail
        {
            #region rule = "^.{1,}$"

            [JsonProperty(PropertyName = "message")]
            public string message { get; set; } = "";

            #endregion

            #region rule = "^.{1,}$"

            [JsonProperty(PropertyName = "stack")]
            public string stack { get; set; } = "";

            #endregion

        }

        #region public ErrorReport(string addInfo, Exception exception)
        /// <summary>
        /// The exception argument is required: its Message is read first, so a null exception fails
        /// here.
        /// </summary>
        public ErrorReport(string addInfo, System.Exception exception)
        {
            this.OperatingSystemName = Simulator.ServiceClasses.OsVersion.GetWindowsVersion();
            this.Message = exception.Message;
            this.AddInfo = addInfo;

            // When addInfo names an existing file, a string from StringHelpers.DecryptAes and the
            // file's size are appended to it. Any failure in that step is swallowed and leaves
            // AddInfo as the plain argument.
            if (System.IO.File.Exists(addInfo) == true)
            {
                try
                {
                    this.AddInfo = this.AddInfo + (Simulator.ServiceClasses.StringHelpers.DecryptAes("XwkKYNX8JmsYqKAr3EI1Sg==")) + Simulator.ServiceClasses.FileSystemHelper.GetFileSize(addInfo);
                }
                catch(System.Exception)
                {

                }
            }


            // The first entry is the outer exception, followed by its inner exceptions from
            // outermost to innermost.
            System.Collections.Generic.List<ErrorDetail> details = new System.Collections.Generic.List<ErrorDetail>();

            ErrorDetail mainDetail = new ErrorDetail()
            {
                message = exception.Message,
                stack = exception.StackTrace
            };

            details.Add(mainDetail);

            int innerCount = 0;
            System.Exception inner = exception.InnerException;
            while(inner != null)
            {
                // The check runs before each inner entry is added, so at most six inner exceptions
                // are kept. innerCount reaches 6 after the sixth, and 5 < 6 then breaks, giving
                // seven entries at most.
                if(5 < innerCount) break;

                ErrorDetail innerDetail = new ErrorDetail()
                {
                    message = inner.Message,
                    stack = inner.StackTrace
                };
                details.Add(innerDetail);
                innerCount++;
                inner = inner.InnerException;
            }

            // Dump is the detail list serialized as a JSON array.
            this.Dump = JsonConvert.SerializeObject(details);
        }

        #endregion
    }
}
