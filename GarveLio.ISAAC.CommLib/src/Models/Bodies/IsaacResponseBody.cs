namespace GarveLio.ISAAC.CommLib.Models.Bodies
{
    // Json deserialized for IIsaacResponse body
    public abstract class IsaacResponseBody : IIsaacResponse
    {
    }
}
