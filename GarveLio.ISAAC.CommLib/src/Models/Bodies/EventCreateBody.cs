/*
 * Request body for creating an event, serialized by Newtonsoft.Json under the camel-case names
 * given in the attributes. Active is a plain bool, so it is always written out, as false when
 * never set.
 */
using Newtonsoft.Json;

namespace GarveLio.ISAAC.CommLib.Models.Bodies
{
    public class EventCreateBody
    {
        [JsonProperty("command")]                   public string Command { get; set; }
        [JsonProperty("description")]               public string Description { get; set; }
        [JsonProperty("displayName")]               public string DisplayName { get; set; }
        [JsonProperty("externalRef")]               public string ExternalRef { get; set; }
        [JsonProperty("subsystemExternalId")]       public string SubsystemExternalId { get; set; }
        [JsonProperty("active")]                    public bool Active { get; set; }
    }
}
