/*
 * Event handler delegates for each payload type, all with the (sender, args) shape; the state
 * classes raise the analog, boolean, signed analog and string handlers from UpdateState.
 */
namespace ZENLETIX.SimplSharp.Library.Components.EventArguments
{
    public delegate void AnalogEventHandler(object sender, AnalogEventArgs args);
    public delegate void BooleanEventHandler(object sender, BooleanEventArgs args);
    public delegate void DigitalEventHandler(object sender, DigitalEventArgs args);
    public delegate void GenericEventHandler<T>(object sender, GenericEventArgs<T> args);
    public delegate void SignedAnalogEventHandler(object sender, SignedAnalogEventArgs args);
    public delegate void StringEventHandler(object sender, StringEventArgs args);
}
