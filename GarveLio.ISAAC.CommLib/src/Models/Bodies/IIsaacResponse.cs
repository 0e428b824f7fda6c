namespace GarveLio.ISAAC.CommLib.Models.Bodies
{
    // Marks a Json deserialized ISAAC response body
    public interface IIsaacResponse
    {
    }
}
