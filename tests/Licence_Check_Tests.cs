// Licence_Check: what the licence check refuses, the date file guard and the crypto round trip.
// No test writes a licence: the licence files here are missing or unreadable.
using System;
using System.IO;
using Licence_Check;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Deriving from Scratch gives each test a new working directory, so a licence file or date
    /// file written by one test is never seen by the next.
    /// </summary>
    public class Licence_Check_Tests : Scratch
    {
        /// <summary>
        /// A refused licence check must leave no file here; the refusal tests assert that after
        /// each call.
        /// </summary>
        private const string Date_File = @"C:\SeldaTor\Game\ms.dll";

        /// <summary>
        /// Puts a plain-text file.lic under C:\SeldaTor, so the checks find a licence file but
        /// cannot read it as a licence.
        /// </summary>
        private static void Write_Unreadable_Licence()
        {
            Directory.CreateDirectory(@"C:\SeldaTor");
            File.WriteAllText(Path.Combine(@"C:\SeldaTor", "file.lic"), "this is no licence\n");
        }

        [Fact]
        public void Check_Licence_refuses_without_licence_file()
        {
            Assert.False(Validate_Licence.Check_Licence("UID1"));
            // Both overloads, with and without an application name, must refuse.
            Assert.False(Validate_Licence.Check_Licence("UID1", "Menu"));
            Assert.False(File.Exists(Date_File));
        }

        [Fact]
        public void Check_Licence_refuses_unreadable_licence()
        {
            Write_Unreadable_Licence();
            Assert.False(Validate_Licence.Check_Licence("UID1"));
            Assert.False(Validate_Licence.Check_Licence("UID1", "sensor"));
            Assert.False(File.Exists(Date_File));
        }

        [Fact]
        public void Licence_fields_of_unreadable_licence()
        {
            Write_Unreadable_Licence();
            // With no readable licence the end date is expected to be the current time, so it is
            // bracketed by one clock reading before the call and one after.
            DateTime before = DateTime.Now;
            DateTime end = Validate_Licence.Get_End_Date();
            Assert.InRange(end, before, DateTime.Now);
            Assert.False(Validate_Licence.Get_LTA());
            Assert.False(Validate_Licence.Validate_Date());
            // An empty argument is refused just like the overload without one.
            Assert.False(Validate_Licence.Validate_Date(""));
        }

        [Fact]
        public void File_Date_Control_guards_against_clock_set_back()
        {
            long now = DateTime.Now.Ticks;
            // No date file exists yet in the new directory, so the check fails.
            Assert.False(Validate_Licence.File_Date_Control(now));

            Validate_Licence.Update_Date_File(DateTime.Now.AddDays(1));
            // A stored date one day after now looks like a clock set back, so the check fails.
            Assert.False(Validate_Licence.File_Date_Control(now));

            Validate_Licence.Update_Date_File(DateTime.Now.AddDays(-1));
            // A stored date one day before now is in order, so the check passes.
            Assert.True(Validate_Licence.File_Date_Control(now));
        }

        [Fact]
        public void Crypto_round_trip_and_foreign_text()
        {
            Crypto crypto = new Crypto();
            foreach (string text in new[] { "A", "second text, 42" })
            {
                string secret = crypto.EncryptString(text);
                Assert.NotEqual(text, secret);
                Assert.Equal(text, crypto.DecryptString(secret));
            }
            // Input that is not Base64 must throw, not return text.
            Assert.ThrowsAny<Exception>(() => crypto.DecryptString("not base64!"));
            // Valid Base64 that EncryptString never produced must also throw.
            Assert.ThrowsAny<Exception>(() => crypto.DecryptString(Convert.ToBase64String(new byte[16])));
        }
    }
}
