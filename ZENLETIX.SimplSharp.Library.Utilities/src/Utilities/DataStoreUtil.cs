/*
 * Stores and reads typed values in the Crestron data store, in either the local or global area,
 * under an MD5 hex digest of the caller's key string. Set and Get both initialise the store on
 * every call and hash the key with MD5Util. They then pick the typed store call that matches
 * typeof(T), comparing it against a fixed list of seven types: bool, double, int, long, string,
 * uint and ulong. Because both methods hash the key the same way, a value written under a given
 * key and area is read back with that same key and area. Exceptions are printed to the console
 * rather than thrown.
 */
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronDataStore;
using Crestron.SimplSharp.Cryptography;
using System;
using System.Text;

namespace ZENLETIX.SimplSharp.Library.File.Utilities
{
	/// <summary>
	/// Local routes a call to the SetLocal/GetLocal store methods and Global to the
	/// SetGlobal/GetGlobal ones.
	/// </summary>
	public enum DataStoreType
	{
		Local,
		Global
	}

	public static class DataStoreUtil
	{
		/// <summary>
		/// Writes nothing, and reports nothing, when value is null or T is not one of the seven
		/// handled types. The check is on the static type T, not the runtime type, so
		/// Set&lt;object&gt;(type, key, 5) stores nothing even though 5 is an int.
		/// </summary>
		public static void Set<T>(DataStoreType type, string key, T value)
		{
			try
			{
				if (value != null)
				{
					// Called on every write, so callers need no separate initialisation step
					// before Set.
					CrestronDataStoreStatic.InitCrestronDataStore();

					Type t = typeof(T);

					switch (type)
					{
						case DataStoreType.Local:
							// Convert.ToX only unboxes the generic value into the exact type the
							// store call takes, since T has already been matched to that type.
							if (t == typeof(bool))
								CrestronDataStoreStatic.SetLocalBoolValue(MD5Util.MD5Hash(key), Convert.ToBoolean(value));
							else if (t == typeof(double))
								CrestronDataStoreStatic.SetLocalDoubleValue(MD5Util.MD5Hash(key), Convert.ToDouble(value));
							else if (t == typeof(int))
								CrestronDataStoreStatic.SetLocalIntValue(MD5Util.MD5Hash(key), Convert.ToInt32(value));
							else if (t == typeof(long))
								CrestronDataStoreStatic.SetLocalLongValue(MD5Util.MD5Hash(key), Convert.ToInt64(value));
							else if (t == typeof(string))
								CrestronDataStoreStatic.SetLocalStringValue(MD5Util.MD5Hash(key), Convert.ToString(value));
							else if (t == typeof(uint))
								CrestronDataStoreStatic.SetLocalUintValue(MD5Util.MD5Hash(key), Convert.ToUInt32(value));
							else if (t == typeof(ulong))
								CrestronDataStoreStatic.SetLocalULongValue(MD5Util.MD5Hash(key), Convert.ToUInt64(value));
							break;

						// Same type ladder as the Local branch, routed to the global-area calls.
						case DataStoreType.Global:
							if (t == typeof(bool))
								CrestronDataStoreStatic.SetGlobalBoolValue(MD5Util.MD5Hash(key), Convert.ToBoolean(value));
							else if (t == typeof(double))
								CrestronDataStoreStatic.SetGlobalDoubleValue(MD5Util.MD5Hash(key), Convert.ToDouble(value));
							else if (t == typeof(int))
								CrestronDataStoreStatic.SetGlobalIntValue(MD5Util.MD5Hash(key), Convert.ToInt32(value));
							else if (t == typeof(long))
								CrestronDataStoreStatic.SetGlobalLongValue(MD5Util.MD5Hash(key), Convert.ToInt64(value));
							else if (t == typeof(string))
								CrestronDataStoreStatic.SetGlobalStringValue(MD5Util.MD5Hash(key), Convert.ToString(value));
							else if (t == typeof(uint))
								CrestronDataStoreStatic.SetGlobalUintValue(MD5Util.MD5Hash(key), Convert.ToUInt32(value));
							else if (t == typeof(ulong))
								CrestronDataStoreStatic.SetGlobalULongValue(MD5Util.MD5Hash(key), Convert.ToUInt64(value));
							break;
					}
				}
			}
			catch (Exception e)
			{
				// Any failure ends here and is only printed, and the caller gets no signal. This
				// includes a null key, which the UTF-8 encoder rejects inside MD5Hash.
				CrestronConsole.PrintLine("ZENLETIX_Library.DataStoreUtil.Set.Exception[{0}]", e.Message);
			}
		}

		/// <summary>
		/// Returns default(T) when T is outside the seven handled types or when any exception
		/// occurs, so a stored false or 0 looks the same as a failed read. For example,
		/// Get&lt;int&gt;(DataStoreType.Local, "volume") hashes "volume", calls GetLocalIntValue
		/// and returns the int it produced.
		/// </summary>
		public static T Get<T>(DataStoreType type, string key)
		{
			try
			{
				CrestronDataStoreStatic.InitCrestronDataStore();

				Type t = typeof(T);

				switch (type)
				{
					case DataStoreType.Local:
						if (t == typeof(bool))
						{
							bool tmp = false;
							// The status returned by the store call is not checked; the method
							// returns whatever the out parameter holds.
							CrestronDataStoreStatic.GetLocalBoolValue(MD5Util.MD5Hash(key), out tmp);
							// Boxing to object and then casting to T turns the concrete value into
							// the generic type. The cast succeeds because T was just checked to be
							// bool.
							return (T)(object)tmp;
						}
						else if (t == typeof(double))
						{
							double tmp = 0;
							CrestronDataStoreStatic.GetLocalDoubleValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(int))
						{
							int tmp = 0;
							CrestronDataStoreStatic.GetLocalIntValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(long))
						{
							long tmp = 0;
							CrestronDataStoreStatic.GetLocalLongValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(string))
						{
							string tmp = string.Empty;
							CrestronDataStoreStatic.GetLocalStringValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(uint))
						{
							uint tmp = 0;
							CrestronDataStoreStatic.GetLocalUintValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(ulong))
						{
							ulong tmp = 0;
							CrestronDataStoreStatic.GetLocalULongValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						break;

					case DataStoreType.Global:
						if (t == typeof(bool))
						{
							bool tmp = false;
							CrestronDataStoreStatic.GetGlobalBoolValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(double))
						{
							double tmp = 0;
							CrestronDataStoreStatic.GetGlobalDoubleValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(int))
						{
							int tmp = 0;
							CrestronDataStoreStatic.GetGlobalIntValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(long))
						{
							long tmp = 0;
							CrestronDataStoreStatic.GetGlobalLongValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(string))
						{
							string tmp = string.Empty;
							CrestronDataStoreStatic.GetGlobalStringValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(uint))
						{
							uint tmp = 0;
							CrestronDataStoreStatic.GetGlobalUintValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						else if (t == typeof(ulong))
						{
							ulong tmp = 0;
							CrestronDataStoreStatic.GetGlobalULongValue(MD5Util.MD5Hash(key), out tmp);
							return (T)(object)tmp;
						}
						break;
				}

				// Reached only when T matched none of the seven types or type was neither Local
				// nor Global.
				return default(T);
			}
			catch (Exception e)
			{
				CrestronConsole.PrintLine("ZENLETIX_Library.DataStoreUtil.Get.Exception[{0}]", e.Message);

				return default(T);
			}
		}
	}

	internal class MD5Util
	{
		/// <summary>
		/// Returns the MD5 digest of the UTF-8 bytes of source as lowercase hex. Each of the 16
		/// bytes becomes two digits through "x2" (byte 10 becomes "0a"), giving a 32-character key
		/// whatever the length or characters of the original.
		/// </summary>
		public static string MD5Hash(string source)
		{
			using (MD5 md5Hash = MD5.Create())
			{
				byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(source));
				StringBuilder sBuilder = new StringBuilder();
				for (int i = 0; i < data.Length; i++)
					sBuilder.Append(data[i].ToString("x2"));
				return sBuilder.ToString();
			}
		}
	}
}
