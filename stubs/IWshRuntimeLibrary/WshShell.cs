// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary), which no package serves.
// Only what the installer calls: the desktop folder and a shortcut whose Save() writes a file that
// holds its target path (not the binary .lnk format of Windows).
using System;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        public WshSpecialFolders SpecialFolders { get; } = new WshSpecialFolders();

        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshSpecialFolders
    {
        public object Item(ref object Index)
        {
            return Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), (string)Index, true));
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly string path;

        public WshShortcut(string PathLink)
        {
            path = PathLink;
        }

        public string TargetPath { get; set; } = "";

        public void Save()
        {
            System.IO.File.WriteAllText(path, TargetPath);
        }
    }
}
