/*
 * Starts the stand-in translation server (see TranslationServer.cs) by hand:
 * TranslationServer.exe [prefix] [word list], by default http://127.0.0.1:8080/ and words.txt beside the program.
 */
using System;
using System.IO;

namespace TranslationServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            string wordList = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "words.txt");
            using (new TranslationServer(prefix, wordList))
            {
                Console.WriteLine("Answering {0}{1} from {2}; press Enter to stop.", prefix, TranslationServer.TranslatePath.Substring(1), wordList);
                Console.ReadLine();
            }
        }
    }
}
