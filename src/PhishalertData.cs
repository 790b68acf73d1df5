/*
 * Wraps a string-keyed dictionary of alert values that JSON maps to and from a top-level "data"
 * property.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelreRa
{
    class PhishalertData
    {
        [JsonProperty("data")]
        public Dictionary<string, object> alertData { get; set; }

        public PhishalertData()
        {
            this.alertData = new Dictionary<string, object>();
        }
    }
}
