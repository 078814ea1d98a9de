/*
 * Keeps one file logger per process name in a static table; Initialize must run for a name before
 * getLogger returns a logger for it.
 */
using System.Collections;
using System.IO;

namespace DM2WebLib
{
    public class LogUtil
    {
        private static Hashtable htLoggers = new Hashtable();

        // Opens <temp folder>/<instance>/<processName>.log and keeps its logger under processName.
        public static void Initialize(string processName, string instance, bool append)
        {
            string logDir = Path.Combine(Path.GetTempPath(), instance);
            Directory.CreateDirectory(logDir);
            htLoggers[processName] = new EvDebugDM2Wrapper(Path.Combine(logDir, processName + ".log"), append);
        }

        public static EvDebugDM2Wrapper getLogger(string processName)
        {
            // An unknown name yields null, since Hashtable returns null for a missing key.
            return (EvDebugDM2Wrapper)htLoggers[processName];
        }
    }
}
