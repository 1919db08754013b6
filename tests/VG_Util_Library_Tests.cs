// VG_Util_Library: connection check, confirmation to the update server, new installations and the
// local database. The server is the stand-in, reached as the HTTP proxy.
using System;
using System.Data.SQLite;
using System.IO;
using VG_Util_Library;
using Xunit;

namespace Tests
{
    public class VG_Util_Library_Tests : Scratch, IClassFixture<Update_Server>
    {
        /// <summary>
        /// On Linux this is a plain file name inside the test's scratch directory.
        /// </summary>
        private const string Database = @"C:\VG_Play\Game\db\data.s3db";
        private const string Marker = "newInstallation.txt";

        /// <summary>
        /// Runs before every test: it loads the schema from data.sql and seeds C001 1.0 in giochi,
        /// and Menu 1.0 and Other 1.0 in SoftwareVG.
        /// </summary>
        public VG_Util_Library_Tests(Update_Server server)
        {
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + Database))
            {
                con.Open();
                string rows = "insert into giochi (nome, version) values ('C001', '1.0');"
                    + "insert into SoftwareVG (nome, version) values ('Menu', '1.0');"
                    + "insert into SoftwareVG (nome, version) values ('Other', '1.0');";
                new SQLiteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.sql")) + rows, con).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the version stored for one name; the name is passed as a parameter, while the
        /// table name is joined into the SQL text.
        /// </summary>
        private static string Version_Of(string table, string nome)
        {
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + Database))
            {
                con.Open();
                SQLiteCommand cmd = new SQLiteCommand("select version from " + table + " where nome=@nome", con);
                cmd.Parameters.Add(new SQLiteParameter("@nome", nome));
                return (string)cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void WeHaveConnection_answers_false_offline()
        {
            Assert.False(Net_Util.WeHaveConnection());
        }

        [Fact]
        public void Confirm_Application_Version_Web_true_only_for_catalogue_app()
        {
            // The catalogue lists Menu, so the server answers OKS; Unknown is missing from it, so
            // the answer is KO.
            Assert.True(Updates_Util.Confirm_Application_Version_Web("Menu", "1.1"));
            Assert.False(Updates_Util.Confirm_Application_Version_Web("Unknown", "1.1"));
        }

        [Fact]
        public void CheckNewInstallation_confirmed_writes_version_and_deletes_marker()
        {
            // The trailing newline is written on purpose: the stored version is expected to be
            // exactly "2.0", without it.
            File.WriteAllText(Marker, "2.0\n");
            Assert.True(Updates_Util.CheckNewInstallation("C001"));
            Assert.False(File.Exists(Marker));
            Assert.Equal("2.0", Version_Of("giochi", "C001"));

            File.WriteAllText(Marker, "1.1");
            // Menu is found in SoftwareVG and C001 in giochi, so both tables are covered.
            Assert.True(Updates_Util.CheckNewInstallation("Menu"));
            Assert.False(File.Exists(Marker));
            Assert.Equal("1.1", Version_Of("SoftwareVG", "Menu"));
        }

        [Fact]
        public void CheckNewInstallation_refused_or_not_written_keeps_marker()
        {
            File.WriteAllText(Marker, "1.5");
            // Other is missing from the catalogue, so the confirmation is refused; the version 1.5
            // is still expected in the table, but the marker must stay.
            Assert.False(Updates_Util.CheckNewInstallation("Other"));
            Assert.True(File.Exists(Marker));
            Assert.Equal("1.5", Version_Of("SoftwareVG", "Other"));

            // A write that fails is neither confirmed to the server nor forgotten.
            SqLite_Manager.Open_Connection();
            // Dropping SoftwareVG makes the next version write for Menu fail.
            SqLite_Manager.sql_cmd = new SQLiteCommand("drop table SoftwareVG", SqLite_Manager.sql_con);
            Assert.True(SqLite_Manager.Execute_No_Query());
            SqLite_Manager.Close_Connection();
            Assert.False(Updates_Util.CheckNewInstallation("Menu"));
            Assert.True(File.Exists(Marker));
        }

        [Fact]
        public void CheckNewInstallation_without_marker_answers_false()
        {
            // With no marker file the call reports false and leaves the seeded version 1.0
            // unchanged.
            Assert.False(Updates_Util.CheckNewInstallation("Menu"));
            Assert.Equal("1.0", Version_Of("SoftwareVG", "Menu"));
        }

        [Fact]
        public void Failed_commands_are_reported()
        {
            SqLite_Manager.Open_Connection();
            // A query on a missing table is expected to give null, not throw.
            SqLite_Manager.sql_cmd = new SQLiteCommand("select * from missing_table", SqLite_Manager.sql_con);
            Assert.Null(SqLite_Manager.Execute_Query());
            // Menu already has a row, so this insert is expected to be refused by the schema
            // loaded from data.sql, and Execute_No_Query reports false.
            SqLite_Manager.sql_cmd = new SQLiteCommand("insert into SoftwareVG (nome, version) values ('Menu', '2.0')", SqLite_Manager.sql_con);
            Assert.False(SqLite_Manager.Execute_No_Query());
            SqLite_Manager.Close_Connection();
        }
    }
}
