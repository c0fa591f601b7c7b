using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace TorleVio.Component.Log {
	public static class Log {
		public static void WriteLog(string msgException, string desc) {
			WriteLog(msgException, null, desc);
		}
		public static void WriteLog(Exception exception, string desc) {
			WriteLog(null, exception, desc);
		}
		/// <summary>
		/// Writes beside the assembly's CodeBase directory; msgException wins over exception when
		/// both are non-empty, and with neither only the header line is written. One thread writes
		/// at a time, so a second writer does not find the file already open.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private static void WriteLog(string msgException, Exception exception, string desc) {
			string dirActual = Path.GetDirectoryName(Assembly.GetExecutingAssembly()
			  .GetName().CodeBase);
			// Strips the "file:\" (Windows) or "file:" (Mono) prefix that GetDirectoryName leaves
			// from the CodeBase URI, so the result is a plain path on either.
			string arch = Path.Combine(dirActual.Replace("file:\\", "").Replace("file:", ""), "log.txt");
			FileStream fs;
			if (File.Exists(arch)) {
				fs = new FileStream(arch, FileMode.Append, FileAccess.Write);

			}
			else {
				fs = new FileStream(arch, FileMode.Create, FileAccess.Write);
			}
			var stw = new StreamWriter(fs);
			// The "\n" plus WriteLine's own newline separate entries with blank lines.
			stw.WriteLine("\n");
			stw.WriteLine("**** Error en --> [" + desc + "] " + DateTime.Now
			  .ToLongDateString() + " " + DateTime.Now.ToLongTimeString() +
			  "****");
			if (!string.IsNullOrEmpty(msgException)) {
				stw.WriteLine(msgException);
			}
			else if (exception != null) {
				stw.WriteLine(exception.Message);
				if (exception.InnerException != null) {
					stw.WriteLine(exception.InnerException.Message);
				}
			}
			// Closing the writer flushes it and closes fs.
			stw.Close();
		}
	}
}
