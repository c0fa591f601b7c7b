/*
 * Checks that Log.WriteLog appends entries to log.txt beside the component's assembly. Each entry
 * starts with a header naming the source in brackets, followed by the message, or by each
 * exception message from outer to inner. Each test deletes the file first, so only its own entries
 * are counted.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace TorleVio.Tests
{
    public class LogTests
    {
        internal static string LogPath
        {
            get
            {
                // CodeBase is a file URI, so Uri.LocalPath turns it into a path whose folder holds
                // log.txt.
                string dll = new Uri(typeof(TorleVio.Component.Log.Log).Assembly.CodeBase).LocalPath;
                return Path.Combine(Path.GetDirectoryName(dll), "log.txt");
            }
        }

        [Fact]
        public void EachOverloadAppendsAnEntryToLogTxt()
        {
            File.Delete(LogPath);
            TorleVio.Component.Log.Log.WriteLog("hola", "Prueba");
            TorleVio.Component.Log.Log.WriteLog(new Exception("externa", new Exception("interna")), "Otra");

            string[] lines = File.ReadAllLines(LogPath);
            int first = Array.FindIndex(lines, l => l.StartsWith("**** Error en --> [Prueba]"));
            int second = Array.FindIndex(lines, l => l.StartsWith("**** Error en --> [Otra]"));
            Assert.True(first >= 0 && second > first);
            Assert.Equal("hola", lines[first + 1]);
            Assert.Equal("externa", lines[second + 1]);
            Assert.Equal("interna", lines[second + 2]);
        }

        [Fact]
        public void EntriesWrittenFromSeveralThreadsAllReachTheLog()
        {
            File.Delete(LogPath);
            Parallel.For(0, 20, i => TorleVio.Component.Log.Log.WriteLog("hilo " + i, "Hilos"));
            Assert.Equal(20, File.ReadAllLines(LogPath).Count(l => l.StartsWith("**** Error en --> [Hilos]")));
        }
    }
}
