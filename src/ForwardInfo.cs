/*
 * Holds the forwarding settings returned by a PhishForwardTo call as a string map, and exposes the
 * recipient list and subject prefix read from fixed keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelreRa
{
    class ForwardInfo
    {
        public const string EMAIL_FORWARD_LIST = "email_forward";
        public const string EMAIL_FORWARD_PREFIX = "email_forward_subject";

        [JsonProperty("data")]
        public Dictionary<string, string> Data { get; set; }

        /// <summary>
        /// Splits the comma-separated list without trimming, so a,b gives two entries but a, b
        /// keeps a leading space on the second; if the key is missing, the dictionary indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public string[] Emails { get { return this.Data[EMAIL_FORWARD_LIST].Split(','); } }
        public string SubjectPrefix { get { return this.Data[EMAIL_FORWARD_PREFIX]; } }
    }
}
