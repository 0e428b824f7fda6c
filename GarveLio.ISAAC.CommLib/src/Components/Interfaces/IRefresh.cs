/*
 * Contract for any component that can be asked to refresh itself.
 */
using Crestron.SimplSharp;

namespace GarveLio.ISAAC.CommLib.Components
{
    public interface IRefresh
    {
        void Refresh();
    }
}
