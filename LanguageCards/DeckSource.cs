using System;
using System.IO;
using IxdaLix.General;

namespace LanguageCards
{
    /// <summary>
    /// The kinds of places a deck is opened from.
    /// </summary>
    public enum DeckSourceType
    {
        DeckFile,
        CardGameDeckFile,
        CardGameDeckUrl
    }

    /// <summary>
    /// Tells where a deck was opened from, so that the programs can hand it to each other on the command line.
    /// </summary>
    /// <remarks>
    /// The arguments are the quoted file name, followed by /temp for a temporary file.
    /// </remarks>
    public class DeckSource
    {
        private const string TemporaryArgument = "/temp";

        public DeckSource(string fileName)
            : this(fileName, false)
        {
        }

        private DeckSource(string fileName, bool isTemporary)
        {
            this.FileName = Path.GetFullPath(fileName);
            this.IsTemporary = isTemporary;
            this.Type = Path.GetExtension(fileName).ToLower() == ".lcgame" ? DeckSourceType.CardGameDeckFile : DeckSourceType.DeckFile;
        }

        /// <summary>
        /// Gets the full path of the file, which finds it from any folder.
        /// </summary>
        public string FileName { get; private set; }

        public DeckSourceType Type { get; private set; }

        /// <summary>
        /// Gets whether the deck was written to a temporary file that is not worth a shortcut.
        /// </summary>
        public bool IsTemporary { get; private set; }

        public string DisplayName
        {
            get { return Path.GetFileNameWithoutExtension(this.FileName); }
        }

        public Game Load()
        {
            return Game.LoadGameOrDeck(this.FileName, true);
        }

        /// <summary>
        /// Returns the command-line arguments that FromArguments reads back.
        /// </summary>
        public override string ToString()
        {
            return "\"" + this.FileName + "\"" + (this.IsTemporary ? " " + TemporaryArgument : String.Empty);
        }

        /// <summary>
        /// Reads the deck source from the command line of a program; the first argument is the program itself.
        /// </summary>
        /// <exception cref="ArgumentException">The arguments are not those of a deck source.</exception>
        public static DeckSource FromArguments(string[] args)
        {
            if (args.Length == 2 || (args.Length == 3 && args[2] == TemporaryArgument))
            {
                return new DeckSource(args[1], args.Length == 3);
            }
            throw new ArgumentException("The arguments do not name a deck.", "args");
        }

        /// <summary>
        /// Writes the deck to a temporary file, as a game that plays the whole deck or as a deck file.
        /// </summary>
        public static DeckSource CreateTempDeckSource(Deck deck, bool asGame)
        {
            string fileName = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
            if (asGame)
            {
                fileName += ".lcgame";
                Serialization.Save(Game.WrapDeck(deck, true), fileName);
            }
            else
            {
                fileName += ".lcdeck";
                Serialization.Save(deck, fileName);
            }
            return new DeckSource(fileName, true);
        }
    }
}
