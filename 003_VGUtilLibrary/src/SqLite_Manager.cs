using System;
using System.Data.SQLite;

namespace VG_Util_Library
{
    public class SqLite_Manager
    {
        #region Public Database LITE
        public static SQLiteConnection sql_con;
        public static SQLiteCommand sql_cmd;

        public static void Open_Connection()
        {
            // Opens only when no open connection is held, so repeated calls share one connection until
            // Close_Connection sets it back to null, and a failed open is tried again.
            if (sql_con == null || sql_con.State != System.Data.ConnectionState.Open)
            {
                sql_con = new SQLiteConnection(@"Data Source=C:\VG_Play\Game\db\data.s3db;Version=3;New=False;Compress=True;Pooling=False;");
                sql_con.Open();
            }
        }

        /// <summary>
        /// Swallows every exception, so calling it when no connection is open has no effect beyond
        /// the failed call.
        /// </summary>
        public static void Close_Connection()
        {
            try
            {
                sql_con.Close();
                sql_con.Dispose();
                sql_con = null;
                GC.Collect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Esegui Query non di lettura dei dati.</summary>
        public static bool Execute_No_Query()
        {
            // Runs whatever command sql_cmd holds at that moment; returns false when it fails, so
            // the caller can tell a failed write from a successful one.
            try
            {
                sql_cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Esegui Query Lettura dati con reader</summary>
        public static SQLiteDataReader Execute_Query()
        {
            // Returns null when the reader cannot be created, so callers must check for null
            // before reading.
            SQLiteDataReader sql_Reader = null;
            try
            {
                sql_Reader = sql_cmd.ExecuteReader();
            }
            catch (Exception)
            {
            }
            return sql_Reader;
        }
        #endregion
    }
}
