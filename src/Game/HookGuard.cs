using System;
using System.Collections.Generic;

namespace Stylemeter.Game
{
    /// <summary>Runs a patch's read, so a game change costs one line of meter, not the whole mod.</summary>
    static class HookGuard
    {
        /// <summary>
        /// Counts are per hook name, and names like "hits" are shared by a prefix and postfix,
        /// which then switch off together.
        /// </summary>
        const int ErrorsBeforeOff = 10;
        static readonly Dictionary<string, int> Errors = new Dictionary<string, int>();

        /// <summary>Run a read patch; on a throw, report the first error, then off at the limit.</summary>
        public static void Run(string name, Action action)
        {
            // Nothing clears the counts, so a hook that is off stays off for the rest of the
            // session.
            if (IsOff(name)) return;
            try { action(); }
            catch (Exception e) { Report(name, e); }
        }

        /// <summary>Read a value from the game; when the read throws, the fallback stands in and the hook is watched like any patch.</summary>
        public static T Get<T>(string name, Func<T> read, T fallback)
        {
            if (IsOff(name)) return fallback;
            try { return read(); }
            catch (Exception e) { Report(name, e); return fallback; }
        }

        static bool IsOff(string name)
            => Errors.TryGetValue(name, out int count) && count >= ErrorsBeforeOff;

        static void Report(string name, Exception e)
        {
            // A name with no entry reads 0, so the first failure stores 1.
            Errors.TryGetValue(name, out int count);
            Errors[name] = ++count;
            // Only the first failure and the one that switches the hook off are logged. The errors
            // between are silent.
            if (count == 1)
                Plugin.Log.LogWarning($"Stylemeter: {name} failed: {e}");
            else if (count == ErrorsBeforeOff)
                Plugin.Log.LogWarning($"Stylemeter: {name} is off for this session after {count} errors");
        }
    }
}
