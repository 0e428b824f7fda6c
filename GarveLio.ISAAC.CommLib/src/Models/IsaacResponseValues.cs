using GarveLio.ISAAC.CommLib.Models.Bodies;
using Newtonsoft.Json;

namespace GarveLio.ISAAC.CommLib.Models
{
    /// <summary>
    /// Wraps JSON whose payload sits under "values". Values starts as default(T) and stays that way
    /// when the key is absent.
    /// </summary>
    public class IsaacResponseValues<T>
    {
        public IsaacResponseValues()
        {
            Values = default(T);
        }

        [JsonProperty("values")]
        public T Values { get; set; }
    }
}
