namespace ZENLETIX.SimplSharp.Library.IO.Utilities
{
	/// <summary>
	/// Extension methods for turning values into the forms that SIMPL+ signals take.
	/// </summary>
	public static class CrestronSimplPlusHelper
	{
		/// <summary>
		/// Converts a bool to the digital value SIMPL+ expects: 1 or 0.
		/// </summary>
		public static ushort ToCrestronBool(this bool value)
		{
			return (ushort)(value ? 1 : 0);
		}
	}
}
