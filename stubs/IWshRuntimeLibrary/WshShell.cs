// Stand-in for the Windows Script Host interop (IWshRuntimeLibrary), outside code: only what the
// installer calls. Special folder names map onto real folders (the system's, or one below the
// user's profile when the system has none), and shortcuts are written as real files.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public IWshCollection SpecialFolders { get; } = new IWshCollection();

        public object CreateShortcut(string PathLink) { return new IWshShortcut(PathLink); }
    }

    public class IWshCollection
    {
        public object Item(ref object Index)
        {
            string ls_Name = (string)Index;
            Environment.SpecialFolder lk_Folder;
            string ls_Path = Enum.TryParse(ls_Name, true, out lk_Folder) ? Environment.GetFolderPath(lk_Folder) : null;
            if (string.IsNullOrEmpty(ls_Path))
            {
                ls_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SpecialFolders", ls_Name);
            }
            Directory.CreateDirectory(ls_Path);
            return ls_Path;
        }
    }

    public class IWshShortcut
    {
        public IWshShortcut(string as_FullName) { FullName = as_FullName; }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Writes the shortcut file: its target and working directory, one a line.
        /// </summary>
        public void Save() { File.WriteAllLines(FullName, new[] { TargetPath, WorkingDirectory }); }
    }
}
