/*
 * Reads the XML file named by the single command-line argument and collects each element's text
 * into a flat name-to-value table. It then sets up logging for the instance, adds the instance's
 * Base directory from the registry to the process PATH, and saves every collected pair as a
 * setting row in that instance's database over one connection. The instance defaults to
 * Instance001 unless an INSTANCE_NAME element supplies one, so parsing must come before logging
 * and database setup. Returns 0 on success and 1 on a bad argument count, parse failure or
 * database failure.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using System.Data.SqlClient;
using DM2WebDB;
using DM2WebLib;
using DM2WebLib.Utils;


namespace DM2Install
{
    class Program
    {
        /// <summary>
        /// These levels also serve as exit codes: LOG_ERROR (1) is returned on every failure.
        /// </summary>
        private const int LOG_ERROR = 1;
        private const int LOG_INFO = 2;
        private const int LOG_TRACING = 3;
        private const int LOG_DETAILS = 4;
        private const int LOG_VERBOSE = 5;

        static int Main(string[] args)
        {
            string FUNCTIONNAME = "Main";
            if (args.Length != 1)
            {
                Console.WriteLine("Missing installation xml file");
                return LOG_ERROR;
            }

            Hashtable htInfo = new Hashtable();
            string instance = "Instance001";
            EvDebugDM2Wrapper evDm2 = null;

            // 1. Extract configurations from the xml
            try
            {
                XmlTextReader xmlReader = new XmlTextReader(args[0]);
                // A null resolver keeps the reader from fetching external DTDs or entities.
                xmlReader.XmlResolver = null;
                string currentNodeName = "";
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        // Only the latest element name is kept, so nesting is flattened. Text in
                        // <A><B>x</B></A> is stored under "B", and a repeated name overwrites the
                        // earlier value.
                        currentNodeName = xmlReader.Name;
                    }
                    if (xmlReader.NodeType == XmlNodeType.Text)
                    {
                        htInfo[currentNodeName] = xmlReader.Value;
                        if (currentNodeName == "INSTANCE_NAME")
                        {
                            instance = xmlReader.Value;
                        }
                    }
                }
                xmlReader.Close();
            }
            catch(Exception e)
            {
                Console.WriteLine("Fail to parse the xml file: " + e.Message);
                return LOG_ERROR;
            }

            LogUtil.Initialize("DM2Install", instance, true);
            evDm2 = LogUtil.getLogger("DM2Install");
            // Set before any database access below, alongside the instance passed to the
            // connection string call.
            dmConf.externalInstanceName = instance;
            evDm2.DebugLvl(FUNCTIONNAME, LOG_INFO, "Setting instance to [{0}]", instance);
            
            string WelmelixBasePath        = RegistryUtils.readRegistry(instance, "Base", "dGALAXYHOME");
            string dInstallDir            = WelmelixBasePath + @"\" + "Base";
            string sPath                  = System.Environment.GetEnvironmentVariable("PATH");

            evDm2.DebugLvl(FUNCTIONNAME, LOG_INFO, "Welmelix Base Path : [{0}]", dInstallDir);

            // Nothing is appended when the registry gives no base path or PATH already contains
            // the directory. The change affects only this process and its children.
            if (!string.IsNullOrEmpty(WelmelixBasePath) && !sPath.Contains(dInstallDir))
            {
                //Append the Additional Directory.
                sPath = sPath + ";" + dInstallDir;
                evDm2.DebugLvl(FUNCTIONNAME, LOG_VERBOSE, "Environment path is recomputed by adding Welmelix Base Path");
            }

            //add directory to the env path variable
            System.Environment.SetEnvironmentVariable("PATH", sPath);

            evDm2.DebugLvl(FUNCTIONNAME, LOG_TRACING, "Environment path is updated after appending Welmelix Base Path");

            // 2. Save configuration into dm2 database
            if (htInfo.Count > 0)
            {
                try
                {
                    // Save Portal Settings
                    dmSetting objSetting = new dmSetting();
                    using (SqlConnection dconn = new SqlConnection(dmConf.GetDBConnectionString(instance)))
                    {
                        dconn.Open();

                        // One dmSetting object is reused: each pass overwrites its url and value
                        // columns and then saves. INSTANCE_NAME itself is stored as a row too.
                        foreach (string key in htInfo.Keys)
                        {
                            objSetting[dmSetting.Columns.url.ToString()] = key;
                            objSetting[dmSetting.Columns.value.ToString()] = htInfo[key];
                            objSetting.Save(dconn);
                        }
                    }

                }

                catch(Exception e)
                {
                    evDm2.logException(FUNCTIONNAME, e);
                    evDm2.DebugLvl(FUNCTIONNAME, LOG_ERROR, "Failed connecting / saving information to DM2 database. Exception details printed above.");
                    // A failure on any key ends the loop, and rows already saved stay in place.
                    return LOG_ERROR;
                }
            }

            return 0;

        }
    }
}
