/*
 * Decides whether the software may run by checking encrypted licence strings against a
 * caller-supplied UID. A licence decrypts through Crypto to '@'-separated fields: field 0 is the
 * UID, field 1 an end date, field 2 a flag that enables date checks, and field 3 a per-application
 * value that must not be "0". The machine licence comes from file.lic under the base folder, and
 * per-application licences come from SQLite through SqLite_Manager. A second file holds the
 * encrypted tick count of the last successful check. That file is rewritten on each success, and
 * the current time must be later than the stored count.
 */
using System;

namespace Licence_Check
{
    public sealed class Validate_Licence
    {
        private static string VG_path = @"C:\SeldaTor";

        /// <summary>
        /// The current ticks are captured before the date file is read, so they are compared with
        /// the previous run's stored value. The end date and clock checks run only when the machine
        /// licence's flag is set. The date file is rewritten only after every check passes. Any
        /// exception, including a failed write, returns false.
        /// </summary>
        public static bool Check_Licence(string UID)
        {
            long adesso = DateTime.Now.Ticks;

            try
            {
                if (!Licence_File_Control(UID))
                {
                    return false;
                }

                if (Get_LTA())
                {
                    if (!Validate_Date() || !File_Date_Control(adesso))
                    {
                        return false;
                    }
                }

                Update_Date_File(DateTime.Now);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static bool Check_Licence(string UID, string originSW)
        {
            long adesso = DateTime.Now.Ticks;

            try
            {
                if (!Licence_File_Control(UID))
                {
                    return false;
                }

                // For "sensor" and "SensorK1", only the machine licence is checked. Any other name
                // needs its own database licence. The date checks then run when either the machine
                // flag or the per-application flag is set, and the end date is taken from the
                // per-application licence.
                if (originSW != "sensor" && originSW != "SensorK1")
                {
                    string licenza = Load_Lic_from_DB(originSW);
                    if (licenza == null)
                    {
                        return false;
                    }

                    if (!Licence_Game_Control(UID, licenza))
                    {
                        return false;
                    }

                    bool lta = Get_LTA();
                    bool feol = Load_FEOL_from_DB(licenza);
                    if (lta || feol)
                    {
                        if (!Validate_Date(licenza) || !File_Date_Control(adesso))
                        {
                            return false;
                        }
                    }
                }

                Update_Date_File(DateTime.Now);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: a stored value of 1000 with a current value of 1200 passes. If the clock is
        /// moved back so the current value is 900, or is exactly 1000, the check fails. A missing
        /// file also fails.
        /// </summary>
        public static bool File_Date_Control(long adesso)
        {
            try
            {
                string filelicpath = @"C:\SeldaTor\Game\ms.dll";
                string licenza = string.Empty;
                if (System.IO.File.Exists(filelicpath))
                {
                    licenza = System.IO.File.ReadAllLines(filelicpath)[0];
                }
                else
                {
                    return false;
                }

                Crypto crypto = new Crypto();
                long data_file = long.Parse(crypto.DecryptString(licenza));

                if (adesso <= data_file)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only a strictly earlier current time fails; equal times pass.
        /// </summary>
        static bool DB_Date_Control(DateTime adesso, DateTime ultimadata)
        {
            if (adesso < ultimadata)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Load_File_File runs outside the try, so an empty licence file throws here, and the
        /// public entry points turn that into false. Only field 0 is compared, as an exact
        /// case-sensitive match.
        /// </summary>
        public static bool Licence_File_Control(string UID)
        {
            string strkey = Load_File_File();

            if (string.IsNullOrEmpty(strkey))
            {
                return false;
            }

            Crypto crypto = new Crypto();
            try
            {
                strkey = crypto.DecryptString(strkey);
            }
            catch (Exception)
            {
                return false;
            }

            string[] s = strkey.Split('@');
            if (!s[0].Equals(UID))
            {
                return false;
            }

            return true;
        }

        public static bool Licence_Game_Control(string UID, string licenza)
        {
            string strkey = licenza;
            if (string.IsNullOrEmpty(strkey))
            {
                return false;
            }

            Crypto crypto = new Crypto();
            try
            {
                strkey = crypto.DecryptString(strkey);
            }
            catch (Exception)
            {
                return false;
            }

            string[] s = strkey.Split('@');
            // A licence with fewer than four fields throws IndexOutOfRangeException when s[3] is
            // read. Check_Licence's outer catch turns that into false.
            if (!s[0].Equals(UID) || s[3].Equals("0"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The file is overwritten, not appended. Example: the ticks string is 18 ASCII digits,
        /// which pads to two 16-byte blocks (32 bytes) and is written as 44 Base64 characters.
        /// </summary>
        public static void Update_Date_File(DateTime adesso)
        {
            string licfile = @"C:\SeldaTor\Game\ms.dll";

            Crypto crypto = new Crypto();

            string data = crypto.EncryptString(adesso.Ticks.ToString());
            System.IO.StreamWriter myfile = new System.IO.StreamWriter(licfile, false);
            myfile.WriteLine(data);
            myfile.Close();
        }

        public static DateTime Get_End_Date()
        {
            return Get_End_Date(Load_File_File());
        }

        /// <summary>
        /// Returns DateTime.Now when the licence is missing or cannot be decrypted or parsed. Field
        /// 1 is parsed with the current culture.
        /// </summary>
        public static DateTime Get_End_Date(string licenza)
        {
            string strkey = licenza;

            if (string.IsNullOrEmpty(strkey))
            {
                return DateTime.Now;
            }

            Crypto crypto = new Crypto();
            try
            {
                strkey = crypto.DecryptString(strkey);
                string[] s = strkey.Split('@');
                return DateTime.Parse(s[1]);
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        public static bool Get_LTA()
        {
            return Get_LTA(Load_File_File());
        }

        /// <summary>
        /// Needs at least three fields. Field 2 is parsed as an integer, so "01" also counts as
        /// enabled, unlike Load_FEOL_from_DB, which needs the exact string "1".
        /// </summary>
        public static bool Get_LTA(string licenza)
        {
            string strkey = licenza;

            if (string.IsNullOrEmpty(strkey))
            {
                return false;
            }

            Crypto crypto = new Crypto();
            try
            {
                strkey = crypto.DecryptString(strkey);
                string[] s = strkey.Split('@');

                if (s.Length < 3)
                {
                    return false;
                }

                return (Int32.Parse(s[2]) == 1);
            }
            catch
            {
                return false;
            }
        }

        public static bool Validate_Date()
        {
            return Validate_Date(Load_File_File());
        }

        /// <summary>
        /// Example: with the end date ten days ahead, TotalDays is -10 and the licence is valid. A
        /// few hours past the end date gives 0.2, which truncates to 0 and still passes. A full day
        /// past gives 1 and fails.
        /// </summary>
        public static bool Validate_Date(string licenza)
        {
            string strkey = licenza;

            if (string.IsNullOrEmpty(strkey))
            {
                return false;
            }

            Crypto crypto = new Crypto();
            try
            {
                strkey = crypto.DecryptString(strkey);
                string[] s = strkey.Split('@');
                DateTime dt_now = DateTime.Now;
                DateTime dt = DateTime.Parse(s[1]);

                TimeSpan ts = dt_now - dt;
                if ((int)ts.TotalDays > 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the base folder if it is absent, then returns the trimmed first line of
        /// file.lic, or null when the file does not exist.
        /// </summary>
        private static string Load_File_File()
        {
            if (!System.IO.Directory.Exists(VG_path))
            {
                System.IO.Directory.CreateDirectory(VG_path);
            }

            string licfile = System.IO.Path.Combine(VG_path, "file.lic");
            if (System.IO.File.Exists(licfile))
            {
                return System.IO.File.ReadAllLines(licfile)[0].Trim();
            }

            return null;
        }

        private static string Load_Lic_from_DB(string app_name)
        {
            string licenza = null;

            try
            {
                SqLite_Manager.Open_Connection();
                // Names starting with 'C' are looked up in one table and all others in the other.
                // The name is bound as a parameter. If several rows match, the last one read wins.
                // An empty name throws at app_name[0]; the catch closes the connection and null is
                // returned. On success the connection stays open for the next query.
                SqLite_Manager.sql_cmd = new System.Data.SQLite.SQLiteCommand(app_name[0] == 'C' ? "select licenza from Calnemex_giochi where nome=@nome" : "select licenza from giochi where nome=@nome", SqLite_Manager.sql_con);
                SqLite_Manager.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@nome", app_name));
                var reader = SqLite_Manager.sql_cmd.ExecuteReader();
                while (reader.Read())
                {
                    licenza = reader["licenza"].ToString();
                }
                reader.Close();
            }
            catch (Exception)
            {
                SqLite_Manager.Close_Connection();
            }

            return licenza;
        }

        private static bool Load_FEOL_from_DB(string licenza)
        {
            string strkey = licenza;

            if (string.IsNullOrEmpty(strkey))
            {
                return false;
            }

            Crypto crypto = new Crypto();
            try
            {
                strkey = crypto.DecryptString(strkey);
            }
            catch
            {
                return false;
            }

            string[] s = strkey.Split('@');
            // Returns true only when field 2 is exactly "1".
            if (s.Length >= 2 && s[2] == "1")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same table choice as Load_Lic_from_DB and reads the enable column as a boolean.
        /// It returns false when no row matches or any step throws.
        /// </summary>
        private static bool Load_Enable_DB(string app_name)
        {
            bool enable = false;

            try
            {
                SqLite_Manager.Open_Connection();
                SqLite_Manager.sql_cmd = new System.Data.SQLite.SQLiteCommand(app_name[0] == 'C' ? "select enable from Calnemex_giochi where nome=@nome" : "select enable from giochi where nome=@nome", SqLite_Manager.sql_con);
                SqLite_Manager.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@nome", app_name));
                var reader = SqLite_Manager.sql_cmd.ExecuteReader();
                while (reader.Read())
                {
                    var ord = reader.GetOrdinal("enable");
                    enable = reader.GetBoolean(ord);
                }
                reader.Close();
            }
            catch (Exception)
            {
                SqLite_Manager.Close_Connection();
            }

            return enable;
        }
    }
}
