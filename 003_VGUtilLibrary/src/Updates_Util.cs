/*
 * Finishes a pending installation when a marker file exists. It reads the installed version from
 * the file and writes it to the matching database row. It then reports the version to a web
 * service and deletes the marker only after the service confirms. The database step uses
 * SqLite_Manager's shared connection and command, so sql_cmd is set after opening and the
 * connection is closed afterwards. The machine id from GetUID is sent in the query string with the
 * application name and version.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Licence_Check;

namespace VG_Util_Library
{
    public class Updates_Util
    {
        private static string server_confirm_uri = "http://www.update-server.example/license/chkUpd.php?uid={0}&app={1}&ver={2}";
        /// <summary>
        /// This is a relative path, so the marker is looked up in the process's current working
        /// directory.
        /// </summary>
        private static string _newInstPath = "newInstallation.txt";
        
        public static bool CheckNewInstallation(string applicationName)
        {
            if (File.Exists(_newInstPath))
            {
                StreamReader reader = new StreamReader(_newInstPath);
                string ver = reader.ReadToEnd().Trim();
                reader.Close();

                // The pattern is unanchored, so any name containing three consecutive digits
                // counts as a game and updates the giochi table. For example, "C123" and "Game042"
                // match, while "Tool" does not.
                Regex regexObj = new Regex(@"[C]*[0-9][0-9][0-9]");
                bool appIsGame = regexObj.IsMatch(applicationName);

                // update programma nel database corrente e resetta flag
                SqLite_Manager.Open_Connection();

                if (appIsGame)
                    SqLite_Manager.sql_cmd = new System.Data.SQLite.SQLiteCommand("update giochi set version=@ver where nome=@appl", SqLite_Manager.sql_con);
                else
                    SqLite_Manager.sql_cmd = new System.Data.SQLite.SQLiteCommand("update SoftwareVG set version=@ver where nome=@appl", SqLite_Manager.sql_con);

                SqLite_Manager.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ver", ver));
                SqLite_Manager.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@appl", applicationName));

                // A failed update keeps the marker and confirms nothing, so it is retried on
                // the next call.
                bool written = SqLite_Manager.Execute_No_Query();
                SqLite_Manager.Close_Connection();
                if (!written)
                    return false;

                // invia risultato al server
                // e se va ok cancella FILE newInstall
                if (Confirm_Application_Version_Web(applicationName, ver))
                {
                    File.Delete(_newInstPath);
                    return true;
                }
            }

            return false;
        }

        public static bool Confirm_Application_Version_Web(string nome, string version)
        {
            string sysUid = GetUID.Get_Machine_UID();

            string locUri = String.Format(server_confirm_uri, sysUid, nome, version);

            try
            {
                WebRequest check_Version_Request = WebRequest.Create(locUri);
                check_Version_Request.Method = "GET";

                using WebResponse response = check_Version_Request.GetResponse();
                using Stream dataStream = response.GetResponseStream();
                using StreamReader reader = new StreamReader(dataStream);

                string resultCheckWeb = reader.ReadToEnd().Trim();

                reader.Close();
                dataStream.Close();
                response.Close();

                // Only the exact trimmed reply "OKS" confirms. Any other text or a failed request
                // returns false and leaves the marker file in place.
                return (resultCheckWeb == "OKS");
            }
            catch (Exception) { }
            return false;
        }
    }
}
