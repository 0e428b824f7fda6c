/*
 * Checks that DataStoreUtil reads back each supported value type with the local and global stores
 * kept apart. Also checks that FileUtil round-trips text and a byte slice and returns an empty
 * string for a missing file.
 */
using System;
using System.IO;
using Xunit;
using ZENLETIX.SimplSharp.Library.File.Utilities;

namespace Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void DataStoreUtil_ReadsBackEachTypeWithLocalAndGlobalKeptApart()
        {
            Check(true, false);
            Check(1.5, -2.25);
            Check(-7, 9);
            Check(-70000000000L, 80000000000L);
            Check("local text", "global text");
            Check(7u, 9u);
            Check(18000000000000000000UL, 17000000000000000000UL);
        }

        static void Check<T>(T local, T global)
        {
            // One key per type, for example key-Int32, is written to both stores with different
            // values, so a shared store would return the global value for the local read.
            string key = "key-" + typeof(T).Name;
            DataStoreUtil.Set(DataStoreType.Local, key, local);
            DataStoreUtil.Set(DataStoreType.Global, key, global);

            Assert.Equal(local, DataStoreUtil.Get<T>(DataStoreType.Local, key));
            Assert.Equal(global, DataStoreUtil.Get<T>(DataStoreType.Global, key));
        }

        [Fact]
        public void FileUtil_ReadsBackWhatWasWrittenAndEmptyForAMissingFile()
        {
            // A fresh directory under the temp path, removed in finally even when an assertion
            // fails.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                string text = Path.Combine(dir, "text.txt");
                FileUtil.WriteFile(text, "first line\nsecond");
                Assert.Equal("first line\nsecond", FileUtil.ReadFile(text));

                string bytes = Path.Combine(dir, "bytes.bin");
                // Offset 1 and count 3 select abc from x a b c y, leaving out the first and last
                // byte.
                FileUtil.WriteFile(bytes, new byte[] { (byte)'x', (byte)'a', (byte)'b', (byte)'c', (byte)'y' }, 1, 3);
                Assert.Equal("abc", FileUtil.ReadFile(bytes));

                Assert.Equal(string.Empty, FileUtil.ReadFile(Path.Combine(dir, "missing.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
