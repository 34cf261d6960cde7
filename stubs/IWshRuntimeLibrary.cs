/*
 * Stand-in for the Windows Script Host COM interop IWshRuntimeLibrary (wshom.ocx), which cannot be
 * referenced in this build. Only what IxdaLix.General.Shortcut calls is here: CreateShortcut and
 * the TargetPath, Arguments and IconLocation of the shortcut, and Save, which writes the shortcut
 * file at its path as plain text (a [Shortcut] line, then TargetPath=, Arguments= and
 * IconLocation= lines) instead of a binary Windows shell link.
 */
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string path;

            public WshShortcut(string path)
            {
                this.path = path;
            }

            public string TargetPath { get; set; }
            public string Arguments { get; set; }
            public string IconLocation { get; set; }

            public void Save()
            {
                using (var writer = new StreamWriter(path))
                {
                    writer.WriteLine("[Shortcut]");
                    writer.WriteLine("TargetPath=" + TargetPath);
                    writer.WriteLine("Arguments=" + Arguments);
                    writer.WriteLine("IconLocation=" + IconLocation);
                }
            }
        }
    }
}
