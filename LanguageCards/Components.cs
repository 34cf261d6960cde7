/*
 * Launches the suite's companion programs, help pages and web links as separate processes,
 * resolving relative names against the folder of the running executable. RunExecutable and
 * OpenHtmlDocument pass their file name through GetFullPath first, while OpenWebSite hands its URL
 * to the shell unchanged. Each Process object is disposed once started, and a startup failure
 * raises Win32Exception, which RunExecutable reports in a dialog and the two open methods ignore.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using IxdaLix.Dialogs;

namespace LanguageCards
{
    public static class Components
    {
        public const string MainProgram = "LanguageCards.exe";
        public const string CardShow = "LCCardShow.exe";
        public const string DeckEditor = "LCDeckEditor.exe";
        public const string DeckBrowser = "LCDeckBrowser.exe";
        public const string UserGuide = @"User Guide/UserGuide.htm";
        public const string WebSite = @"http://www.vendor.example";
        
        public static void RunExecutable(string fileName, params string[] arguments)
        {
            fileName = GetFullPath(fileName);
            using (Process process = new Process())
            {
                try
                {
                    process.StartInfo.FileName = fileName;
                    // A null array, as the one-argument overload passes, leaves Arguments unset;
                    // otherwise the arguments are joined with single spaces and no quoting is
                    // added.
                    if (arguments != null)
                        process.StartInfo.Arguments = string.Join(" ", arguments);
                    process.Start();
                }
                catch (Win32Exception e)
                {
                    Dialogs.ShowException(e);
                }
            }
        }

        public static void RunExecutable(string fileName)
        {
            // The cast makes null bind as the whole arguments array.
            RunExecutable(fileName, (string[])null);
        }

        public static void OpenHtmlDocument(string fileName)
        {
            // For example, UserGuide becomes the executable's folder plus "User
            // Guide/UserGuide.htm", turned into a file URI whose AbsoluteUri escapes the space;
            // the open verb lets the shell choose the viewer.
            Uri doc = new Uri(String.Format("file://{0}", GetFullPath(fileName)));
            using (Process process = new Process())
            {
                try
                {
                    process.StartInfo.FileName = doc.AbsoluteUri;
                    process.StartInfo.Verb = "open";
                    process.Start();
                }
                catch (Win32Exception)
                {
                }
            }
        }

        public static void OpenWebSite(string url)
        {
            using (Process process = new Process())
            {
                try
                {
                    process.StartInfo.FileName = url;
                    process.StartInfo.Verb = "open";
                    process.Start();
                }
                catch (Win32Exception)
                {
                }
            }
        }

        public static string GetFullPath(string fileName)
        {
            // Rooted paths come back unchanged; bare names such as CardShow are combined with the
            // running executable's directory, not the working directory.
            if (!Path.IsPathRooted(fileName))
                fileName = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), fileName);
            return fileName;
        }
    }
}
