/*
 * Holds one variable record read from Isaac JSON through Newtonsoft attributes; unlike EventInfo,
 * its "_id" maps to an int.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarveLio.ISAAC.CommLib.Models.Bodies
{
    public class VariableInfo : IsaacResponseBody
    {
        [JsonProperty("_id")]
        public int Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("subsystemId")]
        public int SubsystemId { get; set; }

        [JsonProperty("lastValue")]
        public string LastValue { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("subsystemExternalId")]
        public string SubsystemExternalId { get; set; }

        [JsonProperty("externalRef")]
        public string ExternalRef { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null MetricKey2 is left out when serializing and a JSON
        /// null is skipped when reading.
        /// </summary>
        [JsonProperty("metricKey2", NullValueHandling = NullValueHandling.Ignore )]
        public string MetricKey2 { get; set; }

        /// <summary>
        /// Prefers ExternalRef, then MetricKey2, then an empty string; for example, an empty
        /// ExternalRef with MetricKey2 "k" returns "k". The numeric Id is never used.
        /// </summary>
        public string GetUniqueId()
        {
            if (!string.IsNullOrEmpty(this.ExternalRef))
                return this.ExternalRef;

            if (!string.IsNullOrEmpty(this.MetricKey2))
                return this.MetricKey2;

            return String.Empty;
        }
    }
}
