/*
 * Writes timestamped lines to one log file, flushed on every write; exceptions go through the same
 * line format at level 1.
 */
using System;
using System.IO;

namespace DM2WebLib
{
    public class EvDebugDM2Wrapper
    {
        private StreamWriter logWriter;

        public EvDebugDM2Wrapper(string logFile, bool append)
        {
            logWriter = new StreamWriter(logFile, append);
            logWriter.AutoFlush = true;
        }

        // Every level is written: one line of time, function name, level and message.
        public void DebugLvl(string functionName, int level, string format, params object[] args)
        {
            logWriter.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}", DateTime.Now, functionName, level, string.Format(format, args));
        }

        public void logException(string functionName, Exception e)
        {
            // Passing the exception as an argument, not as the format, keeps braces in its text
            // from breaking string.Format.
            DebugLvl(functionName, 1, "{0}", e);
        }
    }
}
