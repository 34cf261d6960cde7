/*
 * Keeps a study program of flashcard decks and runs in one packaged file, but always works against
 * a private temporary copy rather than the file the user chose. Create starts with an empty
 * working copy, while Load copies the chosen file and reads decks and runs from that copy. Save
 * writes the package into the working copy and then copies it over the chosen file. Deck indexes
 * link each deck to its part name and to its slot in the descriptor's name list, so reading and
 * writing must keep the same order.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Linq;
using System.Collections.Generic;

using IxdaLix.General;

namespace LanguageCards
{
    public class Program : IDisposable
    {
        internal const CompressionOption Compression = CompressionOption.Maximum;

        private static readonly Uri DescriptorUri = new Uri("/Descriptor.xml", UriKind.Relative);

        internal const string DeckShare = "DeckShare";

        /// <summary>
        /// Working copy held open with FileShare.None until Dispose; Save closes and reopens it, so
        /// it is null only briefly or after disposal.
        /// </summary>
        private FileStream tempFile = null;
        private string fileName = null;
        private CultureInfo culture = CultureInfo.InvariantCulture;
        private ObservableCollection<Run> runs = new ObservableCollection<Run>();
        private ObservableCollection<Deck> decks = new ObservableCollection<Deck>();

        /// <summary>
        /// Loading copies the file first, so the chosen file stays unlocked and unchanged until
        /// Save; a created program gets an empty working copy that becomes a package on the first
        /// Save.
        /// </summary>
        protected Program(string fileName, bool create)
        {
            this.fileName = fileName;

            string tmp = Path.GetTempFileName();

            if (!create)
            {
                File.Copy(fileName, tmp, true);
                tempFile = new FileStream(tmp, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                try
                {
                    Read(tempFile);
                }
                catch
                {
                    // No caller gets this program to dispose, so the working copy is released here.
                    Dispose();
                    throw;
                }
            }
            else
            {
                tempFile = new FileStream(tmp, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            }

            // For "study.lcprog" the name becomes "study".
            Name = Path.GetFileNameWithoutExtension(fileName);
        }

        public static Program Create(string fileName)
        {
            return new Program(fileName, true);
        }

        public static Program Load(string fileName)
        {
            return new Program(fileName, false);
        }

        ~Program()
        {
            Dispose();
        }

        public ObservableCollection<Run> Runs
        {
            get { return runs; }
        }

        public ObservableCollection<Deck> Decks
        {
            get { return decks; }
        }

        public string Name { get; set; }

        public bool IsDecksExpanded { get; set; }

        public bool IsRunsExpanded { get; set; }

        public void AddRun(Run run)
        {
            // The index is the deck or run's position at the time it is added, so adding three
            // decks gives indexes 0, 1 and 2.
            run.Index = Runs.Count;
            Runs.Add(run);
        }

        public void AddDeck(Deck deck)
        {
            deck.Index = Decks.Count;
            Decks.Add(deck);
        }

        protected void Write(Stream stream)
        {
            // Disposing the package is what commits the descriptor, decks and runs into the
            // stream.
            using (Package package = Package.Open(stream, FileMode.OpenOrCreate))
            {
                WriteDescriptor(package);
                WriteDecks(package);
                Run.WriteRuns(package, Runs.ToArray());
            }
        }

        private void WriteDecks(Package package)
        {
            foreach (Deck deck in Decks)
            {
                Uri uri = GetDeckUri(deck.Index);
                // A deck whose part already exists keeps its stored content and is not written
                // again.
                if (!package.PartExists(uri))
                {
                    PackagePart part = package.CreatePart(uri, "text/xml", CompressionOption.Maximum);
                    using (Stream s = part.GetStream())
                        Serialization.Write(deck, s);
                }
            }
        }

        /// <summary>
        /// Сохраняет файл программы в текущий рабочий файл. 
        /// </summary>
        public void Save()
        {
            string workingCopyName = tempFile.Name;
            // The package must be opened from the start of the working copy.
            tempFile.Seek(0, SeekOrigin.Begin);
            Write(tempFile);

            tempFile.Close();
            tempFile = null;

            string tempName;
            int i = 0;
            // Finds an unused name beside the chosen file: for "study.lcprog" the first try is
            // "study.lcprog.new0", then "study.lcprog.new1", and so on.
            do
                tempName = Path.ChangeExtension(this.fileName,
                    String.Format("{0}.new{1}", ".lcprog", i++));

            while (File.Exists(tempName));

            // The chosen file is overwritten only from a full copy already on disk beside it,
            // which is then removed, also when a copy fails.
            try
            {
                File.Copy(workingCopyName, tempName);
                File.Copy(tempName, this.fileName, true);
            }
            finally
            {
                // The working copy is reopened under its same temporary name, so later saves and
                // disposal still use it.
                tempFile = new FileStream(workingCopyName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                if (File.Exists(tempName))
                    File.Delete(tempName);
            }
        }

        public static Uri GetDeckUri(int deckIndex)
        {
            // Deck 3 maps to "/Decks/3.lcdeck".
            return new Uri(String.Format("/Decks/{0}{1}",
                deckIndex, ".lcdeck"), UriKind.Relative);
        }

        public static Uri GetDeckUri(Deck deck)
        {
            return GetDeckUri(deck.Index);
        }

        protected void Read(Stream stream)
        {
            try
            {
                using (Package package = Package.Open(stream, FileMode.Open, FileAccess.Read))
                {
                    // A package with no language set is read with the invariant culture.
                    if (package.PackageProperties.Language != null)
                        culture = new CultureInfo(package.PackageProperties.Language);
                    else
                        culture = CultureInfo.InvariantCulture;
                    
                    string[] deckNames, runNames;
                    ReadDescriptor(package, out deckNames, out runNames);
                    ReadDecks(package, deckNames);
                    // Decks are read first because runs are resolved against the loaded decks.
                    Run[] runs = Run.ReadAllRuns(package, runNames, Decks.ToArray());
                    this.runs.Clear();
                    this.runs.AddRange(runs);
                }
            }
            catch (ArgumentException e)
            {
                // Every parsing failure is turned into FileFormatException, so callers only need
                // to catch one type for a bad file.
                throw new FileFormatException(e.Message, e);
            }
            catch (XmlException e)
            {
                throw new FileFormatException(e.Message, e);
            }
            catch (InvalidOperationException e)
            {
                // sometimes Package.Open doesn't throw any exception if file 
                // is not valid OPC package (and throws later in package.Close())
                throw new FileFormatException(e.Message, e);
            }
        }

        private void ReadDecks(Package package, string[] deckNames)
        {
            // Part i holds the deck named by the i-th descriptor entry, and AddDeck gives it index
            // i again.
            for (int i = 0; i < deckNames.Length; i++)
            {
                Uri uri = GetDeckUri(i);
                using (Stream s = package.GetPart(uri).GetStream(FileMode.Open))
                {
                    Deck deck = Deck.Read(s);
                    deck.Name = deckNames[i];
                    AddDeck(deck);
                }
            }
        }

        private void WriteDescriptor(Package package)
        {
            PackagePart part;
            if (package.PartExists(DescriptorUri))
                part = package.GetPart(DescriptorUri);
            else
                part = package.CreatePart(DescriptorUri, "text/xml");

            // FileMode.Create replaces any earlier descriptor content.
            using (Stream s = part.GetStream(FileMode.Create))
            using (XmlWriter writer = XmlWriter.Create(s))
            {
                writer.WriteStartElement("ProgramDescriptor");
                // Stored as "True" or "False", which Boolean.Parse reads back.
                writer.WriteElementString("IsDecksExpanded", IsDecksExpanded.ToString());
                writer.WriteElementString("IsRunsExpanded", IsRunsExpanded.ToString());

                writer.WriteStartElement("DeckNames");
                foreach (Deck deck in Decks)
                    writer.WriteElementString("DeckName", deck.Name);
                writer.WriteEndElement();
                
                writer.WriteStartElement("RunNames");
                foreach (Run run in Runs)
                    writer.WriteElementString("RunName", run.Name);
                writer.WriteEndElement();
                
                writer.WriteEndElement();
            }
        }

        private void ReadDescriptor(Package package, out string[] deckNames, out string[] runNames)
        {
            PackagePart part = package.GetPart(DescriptorUri);
            using (Stream s = part.GetStream(FileMode.Open))
            using (XmlReader reader = XmlReader.Create(s))
            {
                // Elements are read in exactly the order WriteDescriptor writes them; any other
                // order throws XmlException, which Read reports as a format error.
                reader.ReadStartElement("ProgramDescriptor");
                IsDecksExpanded = Boolean.Parse(reader.ReadElementString("IsDecksExpanded"));
                IsRunsExpanded = Boolean.Parse(reader.ReadElementString("IsRunsExpanded"));

                reader.ReadStartElement("DeckNames");
                List<String> decks = new List<string>();
                while (reader.Name == "DeckName")
                    decks.Add(reader.ReadElementString("DeckName"));
                deckNames = decks.ToArray();

                // With no decks the writer emits an empty DeckNames element, which
                // ReadStartElement consumes whole, leaving no end tag to read, so the end tag is
                // read only when the reader is on it.
                if (reader.Name == "DeckNames")
                    reader.ReadEndElement();
                
                reader.ReadStartElement("RunNames");

                List<String> runs = new List<string>();
                while (reader.Name == "RunName")
                    runs.Add(reader.ReadElementString("RunName"));
                runNames = runs.ToArray();

                // Same rule as for DeckNames when there are no runs.
                if (reader.Name == "RunNames")
                    reader.ReadEndElement();
                
                reader.ReadEndElement();
            }
        }


        #region IDisposable Members

        public void Dispose()
        {
            // Safe to call more than once, since the stream is dropped after closing and deleting.
            if (tempFile != null)
            {
                tempFile.Close();
                File.Delete(tempFile.Name);
                tempFile = null;
            }
        }
        #endregion


    }
}
