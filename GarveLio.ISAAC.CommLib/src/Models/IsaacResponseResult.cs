using GarveLio.ISAAC.CommLib.Models.Bodies;
using Newtonsoft.Json;

namespace GarveLio.ISAAC.CommLib.Models
{
    /// <summary>
    /// Wraps JSON whose payload sits under "result". Result starts as default(T) and stays that way
    /// when the key is absent.
    /// </summary>
    public class IsaacResponseResult<T>
    {
        public IsaacResponseResult()
        {
            Result = default(T);
        }

        [JsonProperty("result")]
        public T Result { get; set; }
    }
}
