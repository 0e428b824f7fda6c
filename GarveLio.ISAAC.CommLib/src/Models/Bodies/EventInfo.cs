/*
 * Holds one event record read from Isaac JSON, mapping its keys through Newtonsoft attributes,
 * with "_id" feeding Id as a string.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarveLio.ISAAC.CommLib.Models.Bodies
{
    public class EventInfo : IsaacResponseBody
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("command")]
        public string Command { get; set; }

        [JsonProperty("externalRef")]
        public string ExternalRef { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("subsystemExternalId")]
        public string SubsystemExternalId { get; set; }

        [JsonProperty("subsystemId")]
        public int SubsystemId { get; set; }

        /// <summary>
        /// Returns Id, or an empty string when Id is null or empty, so callers never receive null.
        /// </summary>
        public string GetUniqueId()
        {
            if (!string.IsNullOrEmpty(this.Id))
                return this.Id;

            return String.Empty;
        }
    }
}
