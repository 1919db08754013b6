/*
 * Reads identifiers of the local machine. The two disk queries ask WMI for Win32_DiskDrive objects
 * and return the trimmed serial number of the first drive enumerated, or an empty string when none
 * is found. The private helpers read the first line of a network-interface address file and
 * upper-case it, returning null when the file is missing or cannot be read.
 */
using System;

namespace Licence_Check
{
    public sealed class GetUID
    {
        public static string Unknown
        {
            get
            {
                return "NOT_KNOW";
            }
        }

        public static string Get_Machine_UID()
        {
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            System.Management.ManagementObjectCollection collection = searcher.Get();
            string serial = "";
            // The loop breaks after the first drive, so only one serial is used. If that drive has
            // no SerialNumber, the cast yields null and Trim throws to the caller.
            foreach (System.Management.ManagementObject obj in collection)
            {
                serial = (string)obj["SerialNumber"];
                serial = serial.Trim();
                break;
            }
            return serial;
        }

        /// <summary>
        /// Runs the same query and returns the same value as Get_Machine_UID.
        /// </summary>
        public static string Get_Machine_UID_Android()
        {
            System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            System.Management.ManagementObjectCollection collection = searcher.Get();
            string serial = "";
            foreach (System.Management.ManagementObject obj in collection)
            {
                serial = (string)obj["SerialNumber"];
                serial = serial.Trim();
                break;
            }
            return serial;
        }

        private static string getMacAddress()
        {
            try
            {
                // A missing file makes LoadFileAsString return null, and ToUpper on null throws.
                // The catch turns that, and any read error, into null.
                var macAdr = LoadFileAsString("/sys/class/net/eth0/address").ToUpper();

                return macAdr;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string LoadFileAsString(string filePath)
        {
            // An empty file gives an empty array, so indexing [0] throws.
            return System.IO.File.Exists(filePath) ? System.IO.File.ReadAllLines(filePath)[0].Trim() : null;
        }
    }
}
