/*
 * Request body for creating a variable, built from public fields rather than properties;
 * Newtonsoft.Json writes each field under the camel-case name in its attribute.
 */
using System;
using Newtonsoft.Json;

namespace GarveLio.ISAAC.CommLib.Models.Bodies
{
    public class VariableCreateBody
    {
        /// <summary>
        /// Type is sent as free text, so its value is decided entirely by the code that fills this
        /// body.
        /// </summary>
        [JsonProperty("type")]                      public string Type;
        [JsonProperty("displayName")]               public string DisplayName;
        [JsonProperty("externalRef")]               public string ExternalRef;
        [JsonProperty("description")]               public string Description;
        [JsonProperty("subsystemExternalId")]       public string SubsystemExternalId; 
        /// <summary>
        /// Log, Alert and StoreHistory default to false and are still written out when left unset.
        /// </summary>
        [JsonProperty("log")]                       public bool Log;
        [JsonProperty("alert")]                     public bool Alert;
        [JsonProperty("storeHistory")]              public bool StoreHistory;
        [JsonProperty("lastValue")]                 public string LastValue;
    }
}
