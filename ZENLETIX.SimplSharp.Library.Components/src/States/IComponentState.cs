/*
 * State contracts: an untyped UpdateState(string) that takes raw values, and a typed view of the
 * current and initial state.
 */
using ZENLETIX.SimplSharp.Library.Components.Common;

namespace ZENLETIX.SimplSharp.Library.Components.States
{
    public interface IComponentState<T> : IComponentState, IInitialize
    {
        T State { get; }
        T InitialState { get; }
    }

    public interface IComponentState : IInitialize
    {
        void UpdateState(string value);
    }
}
