/*
 * Maps the server's parameter file for System.Text.Json: Command and Properties are typed, and
 * each other JSON member lands in the Other dictionary at its level, so serializing the object
 * again writes those members back.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BacnetImport
{
    /// <summary>
    /// The server's parameter file. Members not modelled here are kept and written back.
    /// </summary>
    public class JsonInput
    {
        public CommandInput Command { get; set; }
        public PropertiesInput Properties { get; set; }

        /// <summary>
        /// JsonExtensionData gathers unmatched top-level members; without it they would be dropped.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JsonElement> Other { get; set; }

        public class CommandInput
        {
            public string Name { get; set; }

            [JsonExtensionData]
            public Dictionary<string, JsonElement> Other { get; set; }
        }

        public class PropertiesInput
        {
            /// <summary>
            /// Addresses, numbers and the timeout stay strings; parsing is left to whoever reads
            /// them.
            /// </summary>
            public string DeviceAddress { get; set; }
            public string RouterAddress { get; set; }
            public string DeviceNumber { get; set; }
            public string NetworkNumber { get; set; }
            public string ReadTimeout { get; set; }

            [JsonExtensionData]
            public Dictionary<string, JsonElement> Other { get; set; }
        }
    }
}
