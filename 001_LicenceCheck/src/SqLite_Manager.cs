/*
 * Shares one SQLite connection and one command through static fields used by every caller.
 * Open_Connection creates and opens the connection only when none exists. Callers then assign
 * sql_cmd before running it. Close_Connection disposes the connection and nulls the field, so the
 * next open starts fresh.
 */
using System.Data.SQLite;

namespace Licence_Check
{
    class SqLite_Manager
    {
        public static SQLiteConnection sql_con;
        public static SQLiteCommand sql_cmd;

        public static void Open_Connection()
        {
            if (sql_con == null)
            {
                // With Pooling=False, closing the connection releases the database handle rather
                // than returning it to a pool.
                sql_con = new SQLiteConnection("Data Source=" + @"C:\SeldaTor\Game\db\data.s3db" + ";Version=3;New=False;Compress=True;Pooling=False;");
                sql_con.Open();
            }
        }

        public static void Close_Connection()
        {
            try
            {
                // If no connection is open, sql_con is null and the exception is swallowed, so a
                // repeated close has no effect.
                sql_con.Close();
                sql_con.Dispose();
                sql_con = null;

                System.GC.Collect();
            }
            catch (System.Exception)
            {

            }
        }

        public static void Execute_No_Query()
        {
            try
            {
                sql_cmd.ExecuteNonQuery();
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Any execution error is swallowed, so callers get null instead of a reader and must check
        /// for it.
        /// </summary>
        public static SQLiteDataReader Execute_Query()
        {
            SQLiteDataReader sql_reader = null;
            try
            {
                sql_reader = sql_cmd.ExecuteReader();
            }
            catch (System.Exception)
            {

            }

            return sql_reader;
        }
    }
}
