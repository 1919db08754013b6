/*
 * Holds one generator method that returns an empty string.
 */
namespace Licence_Check
{
    public sealed class Licence_Generate
    {
        public static string Generate_Date_File()
        {
            return "";
        }
    }
}
