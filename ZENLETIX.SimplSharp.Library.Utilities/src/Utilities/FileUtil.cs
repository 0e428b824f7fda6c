/*
 * Reads and writes whole files through Crestron's IO stream classes. Failure is reported as an
 * empty string or false instead of an exception.
 */
using Crestron.SimplSharp.CrestronIO;
using System;

namespace ZENLETIX.SimplSharp.Library.File.Utilities
{
	public static class FileUtil
	{
		/// <summary>
		/// Returns the whole file as text, or an empty string on any failure, so a missing file
		/// looks the same as an empty one.
		/// </summary>
		public static string ReadFile(string path)
		{
			string retVal = string.Empty;

			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					StreamReader sr = new StreamReader(fs);
					retVal = sr.ReadToEnd();

					fs.Flush();
					fs.Close();

					return retVal;
				}
			}
			catch { }

			return string.Empty;
		}

		public static bool WriteFile(string path, string str)
		{
			try
			{
				// FileMode.Create replaces the contents of an existing file.
				using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
				{
					StreamWriter sw = new StreamWriter(fs);
					sw.Write(str);

					sw.Flush();
					sw.Close();
				}

				return true;
			}
			catch { }

			return false;
		}

		/// <summary>
		/// Writes Length bytes of Data starting at Index; a range that falls outside Data makes
		/// Write throw, and the method then returns false.
		/// </summary>
		public static bool WriteFile(string path, byte[] Data, int Index, int Length)
		{
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
				using (BinaryWriter bw = new BinaryWriter(fs))
				{
					bw.Write(Data, Index, Length);
					bw.Flush();
				}

				return true;
			}
			catch { }

			return false;
		}
	}
}
