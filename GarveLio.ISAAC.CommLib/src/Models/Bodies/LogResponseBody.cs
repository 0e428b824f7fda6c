/*
 * Maps the JSON fields key, value and subsystem_external_id onto Key, Value and
 * SubsystemExternalId through Newtonsoft JsonProperty names.
 */
using Newtonsoft.Json;

namespace GarveLio.ISAAC.CommLib.Models.Bodies
{
    public class LogResponseBody : IsaacResponseBody
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("subsystem_external_id")]
        public string SubsystemExternalId { get; set; }
    }
}
