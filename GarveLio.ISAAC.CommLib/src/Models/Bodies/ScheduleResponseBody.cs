/*
 * Maps the JSON fields itemId and startTime, with Newtonsoft converting startTime into a DateTime.
 */
using Newtonsoft.Json;
using System;

namespace GarveLio.ISAAC.CommLib.Models.Bodies
{
    public class ScheduleResponseBody : IsaacResponseBody
    {
        [JsonProperty("itemId")]
        public string ItemId { get; set; }

        [JsonProperty("startTime")]
        public DateTime StartTime { get; set; }
    }
}
