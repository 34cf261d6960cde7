/*
 * Creates a Windows shortcut file at path through the Windows Script Host COM object, pointing at
 * targetPath with the given arguments and icon.
 */
namespace IxdaLix.General
{
    /// <summary>
    /// Provides functions to create .Net executable-based shortcuts.
    /// </summary>
public static class Shortcut
    {
        public static void CreateShortcut(string path, string targetPath, string arguments, string iconPath)
        {
            var wsh = new IWshRuntimeLibrary.WshShellClass();
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(path);
            shortcut.TargetPath = targetPath;
            shortcut.Arguments = arguments;
            shortcut.IconLocation = iconPath;
            // Nothing is written to disk until Save is called.
            shortcut.Save();
        }
    }
}
