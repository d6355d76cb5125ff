using System;
using System.IO;
using System.Linq;

namespace Stylemeter.Game
{
    /// <summary>
    /// Diagnostic lines appended to a per-session file under the plugin's
    /// folder. No-op when the folder cannot be created.
    /// </summary>
    internal static class SessionLog
    {
        private const int Keep = 10;       // recent sessions stay in logs/
        private const int KeepOld = 200;   // and that many older ones, in logs/old/
        private static StreamWriter writer;

        public static string Open(string bepInExRoot)
        {
            try
            {
                string dir = Path.Combine(bepInExRoot, "Stylemeter", "logs");
                string archive = Path.Combine(dir, "old");
                Directory.CreateDirectory(archive);
                // Keeps the 9 newest names, so the file opened below makes 10. The timestamped
                // names sort the same way by text as by time.
                foreach (string f in Directory.GetFiles(dir, "session-*.log")
                             .OrderByDescending(f => f).Skip(Keep - 1))
                {
                    string dest = Path.Combine(archive, Path.GetFileName(f));
                    // A file of the same name is already archived, and File.Move fails onto an
                    // existing file, so the copy in logs/ is dropped instead.
                    if (File.Exists(dest)) File.Delete(f);
                    else File.Move(f, dest);
                }
                // The archive keeps only its 200 newest files.
                foreach (string f in Directory.GetFiles(archive, "session-*.log")
                             .OrderByDescending(f => f).Skip(KeepOld))
                    File.Delete(f);
                string path = Path.Combine(dir,
                    $"session-{DateTime.Now:yyyyMMdd-HHmmss}.log");
                // AutoFlush: a crash still leaves everything up to the kill.
                writer = new StreamWriter(path) { AutoFlush = true };
                return path;
            }
            catch (Exception e)
            {
                // Any failure leaves writer null, so Write does nothing for this session.
                Plugin.Log.LogWarning($"Session log disabled: {e}");
                return null;
            }
        }

        public static void Write(string line) =>
            writer?.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {line}");
    }
}
