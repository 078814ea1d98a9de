/*
 * Fetches the connection string for a given instance through RegistryUtils, asking for Database
 * and sDM2ConnectionString.
 */
using DM2WebLib.Utils;

namespace DM2WebDB
{
    public class dmConf
    {
        public static string externalInstanceName;

        public static string GetDBConnectionString(string instance)
        {
            return RegistryUtils.readRegistry(instance, "Database", "sDM2ConnectionString");
        }
    }
}
