/*
 * Keeps a named, ordered list of games and stores it in a System.IO.Packaging package under
 * /Runs/{index}. ReadAllRuns builds each run and sets its index. Read then loads the run's
 * Descriptor.xml for the game names and expansion state, and opens each game part in turn,
 * matching it to a deck through its "DeckShare" relationship. Write always rewrites the
 * descriptor, but it rewrites game parts only when the Games collection has changed since the last
 * read or write, which the _gamesChanged flag tracks. Index must be set before Read or Write,
 * because every part URI is built from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using IxdaLix.General;

using Serialization = IxdaLix.General.Serialization;

namespace LanguageCards
{
    public class Run
    {
        public Run(string name)
        {
            Name = name;
            Games = new ObservableCollection<Game>();
            IsExpanded = true;
            // Any add, remove, move or replace sets the flag, so Write knows the game parts need
            // rewriting.
            Games.CollectionChanged += (sender, e) => _gamesChanged = true;
        }

        public int Index { get; set; }
        
        public string Name { get; set; }
        
        public ObservableCollection<Game> Games { get; private set; }

        public bool IsFinished
        {
            // An empty run counts as finished; otherwise only the last game decides.
            get { return Games.Count == 0 || Games[Games.Count - 1].IsFinished; }
        }

        public bool IsExpanded { get; set; }

        public void Add(Game game)
        {
            // The index is the game's position when it is added (the third game gets 2), and it
            // decides the part URI /Runs/{run}/2.lcgame.
            game.Index = Games.Count;
            Games.Add(game);
        }

        public override string ToString()
        {
            return Name;
        }

        public static Uri GetRunUri(int runIndex)
        {
            return new Uri(
                string.Format(@"/Runs/{0}", runIndex),
                UriKind.Relative);
        }

        public static Uri GetGameUri(int runIndex, int gameIndex)
        {
            // For example, run 1 and game 2 give /Runs/1/2.lcgame.
            return new Uri(
                string.Format(@"/Runs/{0}/{1}{2}", runIndex, gameIndex, ".lcgame"),
                UriKind.Relative);
        }

        public static Uri GetGameUri(Run run, Game game)
        {
            return GetGameUri(run.Index, game.Index);
        }
        
        public static Run[] ReadAllRuns(Package package, string[] runNames, Deck[] decks)
        {
            Run[] runs = new Run[runNames.Length];
            for (int i = 0; i < runNames.Length; i++)
            {
                runs[i] = new Run(runNames[i]);
                runs[i].Index = i;
                runs[i].Read(package, decks);
            }
            // Each Index equals its array position, so this ordering keeps the order of runNames.
            runs = (from run in runs
                    orderby run.Index
                    select run).ToArray();
            return runs;
        }

        public void Read(Package package, Deck[] decks)
        {
            string[] gameNames;
            ReadDescriptor(package, out gameNames);
            // Game parts are fetched by position i, so the order of names in the descriptor must
            // match the numbering of the .lcgame parts.
            for (int i = 0; i < gameNames.Length; i++)
            {
                PackagePart gamePart = package.GetPart(GetGameUri(this.Index, i));
                Deck deck = LookupDeck(decks, gamePart);
                using (var packageStream = gamePart.GetStream(System.IO.FileMode.Open))
                {
                    Game game = Game.Read(packageStream, deck);
                    game.Name = gameNames[i];
                    Add(game);
                }
            }
            // Cleared after loading, because the Add calls above set the flag even though nothing
            // needs saving.
            _gamesChanged = false;
        }

        private static Deck LookupDeck(Deck[] decks, PackagePart gamePart)
        {
            // Only the first "DeckShare" relationship is used, and the game gets the deck whose
            // URI equals that relationship's target. A missing relationship or a missing matching
            // deck both raise FileFormatException.
            PackageRelationshipCollection rels = gamePart.GetRelationshipsByType("DeckShare");
            if (rels.Count() > 0)
            {
                PackageRelationship rel = rels.ElementAt(0);
                foreach (Deck deck in decks)
                {
                    var deckUri = Program.GetDeckUri(deck);
                    if (deckUri == rel.TargetUri)
                        return deck;
                }
                throw new System.IO.FileFormatException("A game is missing an associated deck.");
            }
            else
                throw new System.IO.FileFormatException("A game is missing an associated deck.");
        }

        private void ReadDescriptor(System.IO.Packaging.Package package, out string[] gameNames)
        {
            Uri uri = new Uri(
                string.Format(@"/Runs/{0}/Descriptor.xml", Index),
                UriKind.Relative);
            var packagePart = package.GetPart(uri);
            using (var stream = packagePart.GetStream(System.IO.FileMode.Open))
            {
                using (var reader = XmlReader.Create(stream))
                {
                    reader.ReadStartElement("RunDescriptor");
                    this.IsExpanded = bool.Parse(reader.ReadElementString("IsExpanded"));
                    reader.ReadStartElement("GameNames");
                    List<string> names = new List<string>();
                    // ReadElementString moves past each GameName, so the loop stops at the first
                    // node with another name.
                    while (reader.Name == "GameName")
                        names.Add(reader.ReadElementString("GameName"));
                    gameNames = names.ToArray();
                    // An empty <GameNames/> has no end tag, so the closing element is consumed
                    // only when the reader is on it.
                    if (reader.Name == "GameNames") reader.ReadEndElement();
                    reader.ReadEndElement();
                }
            }
        }

        public void Write(System.IO.Packaging.Package package)
        {
            WriteDescriptor(package);
            // Changes inside a Game that leave the collection untouched do not set the flag, so
            // they are not written here, while the names in the descriptor are always written.
            if (_gamesChanged)
            {
                foreach (Game game in this.Games)
                {
                    Uri uri = GetGameUri(this, game);
                    PackagePart packagePart;
                    if (package.PartExists(uri))
                        packagePart = package.GetPart(uri);
                    else
                        packagePart = package.CreatePart(uri,
                            "text/xml", CompressionOption.Maximum);
                    // FileMode.Create truncates an existing part, so shorter content leaves no old
                    // bytes behind.
                    using (var stream = packagePart.GetStream(System.IO.FileMode.Create))
                    {
                        Serialization.Write<Game>(game, stream);
                    }
                    var deckUri = Program.GetDeckUri(game.Deck);
                    // Each write adds a relationship from the game part to its deck, and
                    // LookupDeck reads the first one back.
                    packagePart.CreateRelationship(deckUri, TargetMode.Internal, "DeckShare");
                }
                _gamesChanged = false;
            }
        }

        private void WriteDescriptor(System.IO.Packaging.Package package)
        {
            Uri uri = new Uri(
                string.Format(@"/Runs/{0}/Descriptor.xml", Index),
                UriKind.Relative);
            PackagePart packagePart;
            if (package.PartExists(uri))
                packagePart = package.GetPart(uri);
            else
                packagePart = package.CreatePart(uri, "text/xml");
            using (var stream = packagePart.GetStream(System.IO.FileMode.Create))
            {
                using (var writer = XmlWriter.Create(stream))
                {
                    writer.WriteStartElement("RunDescriptor");
                    // bool.ToString gives "True" or "False", which bool.Parse in ReadDescriptor
                    // accepts.
                    writer.WriteElementString("IsExpanded", this.IsExpanded.ToString());
                    writer.WriteStartElement("GameNames");
                    foreach (Game game in this.Games)
                    {
                        writer.WriteElementString("GameName", game.Name);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Each run writes to its own /Runs/{Index} parts, so runs with distinct indexes do not
        /// overwrite one another.
        /// </summary>
        public static void WriteRuns(System.IO.Packaging.Package package, Run[] runs)
        {
            foreach (Run run in runs)
            {
                run.Write(package);
            }
        }

        private bool _gamesChanged;
    }
}
