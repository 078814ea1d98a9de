/*
 * Reads one registry value as text from a subkey built from an instance name and key under
 * HKEY_LOCAL_MACHINE.
 */
using System;
using Microsoft.Win32;

namespace DM2WebLib.Utils
{
    public class RegistryUtils
    {
        // The string value of HKEY_LOCAL_MACHINE\SOFTWARE\Welmelix\<instance>\<key>, or "" when it is missing.
        public static string readRegistry(string instance, string key, string value)
        {
            // The subkey opens read-only and is disposed on return.
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Welmelix\" + instance + @"\" + key))
            {
                // A missing value gives null, which Convert.ToString turns into ""; non-string
                // values come back in their string form.
                return regKey == null ? "" : Convert.ToString(regKey.GetValue(value));
            }
        }
    }
}
