/*
 * Finds deck files in a shared folder under the machine-wide application data directory and wraps
 * each as a SharedDeck. Decks and runs already in the program can be wrapped the same way. A
 * file-based SharedDeck knows only its path, culture and name; one built from a deck or run keeps
 * that object and reports IsFromProgram.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

namespace LanguageCards
{
    /// <summary>
    /// Represents a shared deck or recording session.
    /// </summary>
    public class SharedDeck
    {
        public string FileName { get; private set; }
        public CultureInfo Culture { get; private set; }
        public string Name { get; private set; }
        public Deck ProgramDeck { get; private set; }
        public Run ProgramRun { get; private set; }

        public bool IsFromProgram
        {
            get { return ProgramDeck != null || ProgramRun != null; }
        }

        public SharedDeck(string fileName, CultureInfo culture)
        {
            FileName = fileName;
            Culture = culture;
            Name = Path.GetFileNameWithoutExtension(FileName);
        }

        public SharedDeck(Deck programDeck)
        {
            Culture = programDeck.Culture;
            Name = programDeck.Name;
            ProgramDeck = programDeck;
        }

        /// <summary>
        /// The run needs at least one game, because the culture comes from its first game.
        /// </summary>
        public SharedDeck(Run programRun)
        {
            Culture = programRun.Games[0].Culture;
            Name = programRun.Name;
            ProgramRun = programRun;
        }
    }

    /// <summary>
    /// Provides acces to shared decks and recording sessions.
    /// </summary>
    public static class SharedDecks
    {
        private static readonly string SharedDecksRelativePath = "SybeTec" + Path.DirectorySeparatorChar + "LanguageCards" + Path.DirectorySeparatorChar + "Shared Decks";

        public static string SharedDecksPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), SharedDecksRelativePath); }
        }

        public static string[] GetSharedDeckFileNames()
        {
            // A missing folder yields an empty array; subfolders are searched as well.
            if (Directory.Exists(SharedDecksPath))
            {
                return Directory.GetFiles(SharedDecksPath, "*.lcdeck", SearchOption.AllDirectories);
            }
            else
            {
                return new string[0];
            }
        }

        public static SharedDeck[] GetSharedDecks()
        {
            List<SharedDeck> sharedDecks = new List<SharedDeck>();
            foreach (string fileName in GetSharedDeckFileNames())
            {
                try
                {
                    // Only the culture is read here, and files that fail with IOException or
                    // FileFormatException are left out of the list.
                    sharedDecks.Add(new SharedDeck(fileName, Deck.ReadCulture(fileName)));
                }
                catch (IOException)
                {
                }
                catch (FileFormatException)
                {
                }
            }
            // LINQ's OrderBy is stable and the later call decides, so decks are sorted by culture
            // display name, then by name within each culture. B (German), A (French), C (French)
            // become A, C, B.
            return sharedDecks.OrderBy(sharedDeck => sharedDeck.Name).OrderBy(sharedDeck => sharedDeck.Culture.DisplayName).ToArray();
        }
    }
}
