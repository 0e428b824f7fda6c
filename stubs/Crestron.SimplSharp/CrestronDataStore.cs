// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp.CrestronDataStore): the processor's non-volatile store,
// kept here in memory as values per scope (local to the program, or global), key and type.
using System.Collections.Generic;

namespace Crestron.SimplSharp.CrestronDataStore
{
    public static class CrestronDataStoreStatic
    {
        private static readonly Dictionary<string, object> store = new Dictionary<string, object>();

        /// <summary>
        /// Does nothing in this stub, since the in-memory dictionary needs no set-up; Crestron's
        /// store must be initialised by this call before any value is read or written.
        /// </summary>
        public static void InitCrestronDataStore()
        {
        }

        private static void Set<T>(string scope, string tag, T value)
        {
            lock (store) store[Key<T>(scope, tag)] = value;
        }

        /// <summary>
        /// A tag that was never set gives the type's default here (false, 0 or null) with nothing
        /// reported, unlike Crestron's getters, which return a status code that reports a missing
        /// record.
        /// </summary>
        private static T Get<T>(string scope, string tag)
        {
            object value;
            lock (store) return store.TryGetValue(Key<T>(scope, tag), out value) ? (T)value : default(T);
        }

        private static string Key<T>(string scope, string tag)
        {
            return scope + "/" + typeof(T).Name + "/" + tag;
        }

        public static void SetLocalBoolValue(string tag, bool value) { Set("local", tag, value); }
        public static void SetLocalDoubleValue(string tag, double value) { Set("local", tag, value); }
        public static void SetLocalIntValue(string tag, int value) { Set("local", tag, value); }
        public static void SetLocalLongValue(string tag, long value) { Set("local", tag, value); }
        public static void SetLocalStringValue(string tag, string value) { Set("local", tag, value); }
        public static void SetLocalUintValue(string tag, uint value) { Set("local", tag, value); }
        public static void SetLocalULongValue(string tag, ulong value) { Set("local", tag, value); }
        public static void SetGlobalBoolValue(string tag, bool value) { Set("global", tag, value); }
        public static void SetGlobalDoubleValue(string tag, double value) { Set("global", tag, value); }
        public static void SetGlobalIntValue(string tag, int value) { Set("global", tag, value); }
        public static void SetGlobalLongValue(string tag, long value) { Set("global", tag, value); }
        public static void SetGlobalStringValue(string tag, string value) { Set("global", tag, value); }
        public static void SetGlobalUintValue(string tag, uint value) { Set("global", tag, value); }
        public static void SetGlobalULongValue(string tag, ulong value) { Set("global", tag, value); }

        public static void GetLocalBoolValue(string tag, out bool value) { value = Get<bool>("local", tag); }
        public static void GetLocalDoubleValue(string tag, out double value) { value = Get<double>("local", tag); }
        public static void GetLocalIntValue(string tag, out int value) { value = Get<int>("local", tag); }
        public static void GetLocalLongValue(string tag, out long value) { value = Get<long>("local", tag); }
        public static void GetLocalStringValue(string tag, out string value) { value = Get<string>("local", tag); }
        public static void GetLocalUintValue(string tag, out uint value) { value = Get<uint>("local", tag); }
        public static void GetLocalULongValue(string tag, out ulong value) { value = Get<ulong>("local", tag); }
        public static void GetGlobalBoolValue(string tag, out bool value) { value = Get<bool>("global", tag); }
        public static void GetGlobalDoubleValue(string tag, out double value) { value = Get<double>("global", tag); }
        public static void GetGlobalIntValue(string tag, out int value) { value = Get<int>("global", tag); }
        public static void GetGlobalLongValue(string tag, out long value) { value = Get<long>("global", tag); }
        public static void GetGlobalStringValue(string tag, out string value) { value = Get<string>("global", tag); }
        public static void GetGlobalUintValue(string tag, out uint value) { value = Get<uint>("global", tag); }
        public static void GetGlobalULongValue(string tag, out ulong value) { value = Get<ulong>("global", tag); }
    }
}
