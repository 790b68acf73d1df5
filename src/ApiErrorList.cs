/*
 * JSON models for an API error reply: an errors array whose entries each carry a message and a
 * description.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelreRa
{
    class ApiErrorList
    {
        [JsonProperty("errors")]
        public List<ApiError> Errors { get; set; }
    }

    class ApiError
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
