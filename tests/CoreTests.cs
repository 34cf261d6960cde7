/*
 * Runs each core job end to end the way the programs call it: saving and loading programs, decks
 * and games with their progress, play statistics, dictionary conversion, template generation,
 * listing shared decks, passing a deck source on a command line, and translating text over HTTP.
 * xUnit builds a new instance for each test, so the constructor gives every test an empty
 * temporary folder and Dispose deletes it with its contents. File names a path inside that folder.
 * MakeDeck is the common deck builder, also used by CoreRulesTests.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using IxdaLix.General;
using LanguageCards;
using Xunit;

namespace LanguageCards.Tests
{
    /// <summary>
    /// One test a job of the library core, called the way the programs call it.
    /// </summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each instance's folder apart from those of other tests and
        /// earlier runs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));

        public CoreTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Card i gets word "word" + i, translation "translation" + i and frequency i + 1, so the
        /// second card's frequency is 2.
        /// </summary>
        internal static Deck MakeDeck(int count, string culture = "fr")
        {
            var deck = new Deck(new CultureInfo(culture));
            for (int i = 0; i < count; i++)
            {
                deck.Add(new Card(i + 1, "word" + i, "translation" + i, deck));
            }
            return deck;
        }

        /// <summary>
        /// This helper hides System.IO.File inside the class, so the tests write System.IO.File in
        /// full when they need that class.
        /// </summary>
        private string File(string name)
        {
            return Path.Combine(folder, name);
        }

        [Fact]
        public void ProgramWithDecksAndRunsIsSavedAndLoadedBack()
        {
            // The program takes its name from the file name without extension, "study", as the
            // load below checks.
            string fileName = File("study.lcprog");
            using (Program program = Program.Create(fileName))
            {
                Deck deck = MakeDeck(12);
                deck.Name = "French";
                program.AddDeck(deck);
                program.IsDecksExpanded = true;
                var game = new Game() { Name = "First" };
                // The true argument makes the game use the program's deck, and loading must
                // restore it as the very same Deck instance.
                game.BindToCards(deck, true, new CardWeightings(deck.Cards));
                game.BindToSelection(new CardRange(0, 11, deck), new WorkingSet());
                var run = new Run("Week 1");
                run.Add(game);
                program.AddRun(run);
                program.Save();
            }

            using (Program program = Program.Load(fileName))
            {
                Assert.Equal("study", program.Name);
                Assert.True(program.IsDecksExpanded);
                Deck deck = Assert.Single(program.Decks);
                Assert.Equal("French", deck.Name);
                Assert.Equal(12, deck.Cards.Count);
                Run run = Assert.Single(program.Runs);
                Assert.Equal("Week 1", run.Name);
                Game game = Assert.Single(run.Games);
                Assert.Equal("First", game.Name);
                Assert.True(game.UsesSharedDeck);
                Assert.Same(deck, game.Deck);
                Assert.IsType<WorkingSet>(game.CardSelector);

                // A game taken out of the program keeps its progress apart from the program's game.
                game.CardSelector.Promote(game.CardSelector.GetNext(new List<Card>()));
                // UnshareDeck gives a separate copy: it starts from the one turn already played,
                // so one more promotion gives 2, while the program's game stays at 1.
                Game unshared = game.UnshareDeck();
                Assert.False(unshared.UsesSharedDeck);
                unshared.CardSelector.Promote(unshared.CardSelector.GetNext(new List<Card>()));
                Assert.Equal(2, unshared.CardSelector.TotalTurns);
                Assert.Equal(1, game.CardSelector.TotalTurns);
            }
        }

        [Fact]
        public void DeckIsSavedAndLoadedBack()
        {
            Deck deck = MakeDeck(2);
            AlternativeFormDefinition gender = deck.AddAlternativeFormDefinition("Gender");
            deck.Cards[0].AlternativeForms[gender] = "m";
            // A definition the deck does not hold yet is added to it.
            deck.Cards[1].AlternativeForms[new AlternativeFormDefinition("Plural", deck)] = "words";
            string fileName = File("french.lcdeck");
            Serialization.Save(deck, fileName);

            Deck loaded = Deck.Load(fileName);
            // ReadCulture reads only the deck's culture from the file.
            Assert.Equal("fr", Deck.ReadCulture(fileName).Name);
            Assert.Equal(new[] { "Gender", "Plural" }, loaded.AlternativeFormDefinitions.Select(d => d.Name));
            Assert.Equal(new[] { "word0", "word1" }, loaded.Cards.Select(c => c.Word));
            Assert.Equal("translation1", loaded.Cards[1].Translation);
            Assert.Equal(2, loaded.Cards[1].Frequency);
            Assert.Equal("m", loaded.Cards[0].AlternativeForms[loaded.AlternativeFormDefinitions[0]]);
            Assert.Equal("words", loaded.Cards[1].AlternativeForms[loaded.AlternativeFormDefinitions[1]]);

            // A card read on its own has no deck for its forms: they are read past.
            var stream = new MemoryStream();
            Serialization.Write(deck.Cards[0], stream);
            stream.Position = 0;
            Card card = Serialization.Read<Card>(stream);
            Assert.Equal("translation0", card.Translation);
            Assert.Empty(card.AlternativeForms);
        }

        [Fact]
        public void DeckOpenedAsGameIsPlayedSavedAndLoadedWithItsProgress()
        {
            string deckFile = File("small.lcdeck");
            Serialization.Save(MakeDeck(3), deckFile);
            // A deck file opens as a game with a DefaultCardSelector; with three cards the first
            // draw offers the two others as choices.
            Game game = Game.LoadGameOrDeck(deckFile);
            Assert.IsType<DefaultCardSelector>(game.CardSelector);

            var choices = new List<Card>();
            Card first = game.CardSelector.GetNext(choices);
            Assert.Equal(2, choices.Count);
            Assert.DoesNotContain(first, choices);
            // One demotion and two promotions give three turns, one mistake and score 1, all of
            // which must survive saving to a game file.
            game.CardSelector.Demote(first);
            game.CardSelector.Promote(first);
            game.CardSelector.Promote(first);

            string gameFile = File("small.lcgame");
            Serialization.Save(game, gameFile);
            Game loaded = Game.LoadGameOrDeck(gameFile);
            Assert.False(loaded.UsesSharedDeck);
            Assert.Equal(3, loaded.CardSelector.TotalTurns);
            Assert.Equal(1, loaded.CardSelector.Mistakes[first]);
            Assert.Equal("Card score: 1", loaded.CardSelector.GetScore(first)[0]);

            // The loaded game goes on with the two cards not seen yet, then ends.
            var rest = new[] { loaded.CardSelector.GetNext(new List<Card>()), loaded.CardSelector.GetNext(new List<Card>()) };
            Assert.DoesNotContain(first, rest);
            Assert.Equal(2, rest.Distinct().Count());
            Assert.True(loaded.IsFinished);
            Assert.Null(loaded.CardSelector.GetNext(new List<Card>()));
        }

        [Fact]
        public void GameStatisticsCountMistakesAndTurns()
        {
            // One card is demoted twice and promoted once, a second card promoted once: 4 turns, 2
            // mistakes on one card, 2 cards seen, 1 mistaken and 1 correct.
            Game game = Game.WrapDeck(MakeDeck(4), true);
            CardSelector selector = game.CardSelector;
            Card card = selector.GetNext(new List<Card>());
            selector.Demote(card);
            selector.Demote(card);
            selector.Promote(card);
            selector.Promote(selector.GetNext(new List<Card>()));

            var statistics = new GameStatistics(game);
            Assert.Equal(2, statistics.CardsSeen);
            Assert.Equal(4, statistics.TotalTurns);
            Assert.Equal(2, statistics.TotalMistakes);
            Assert.Equal(1, statistics.MistakenCards);
            Assert.Equal(1, statistics.CorrectCards);
            // AllMistakes is indexed by the card's position in the deck.
            Assert.Equal(2, statistics.AllMistakes[game.Deck.Cards.IndexOf(card)]);

            // Aggregating the game with its clone adds the mistakes for each card: 2 + 2 = 4.
            IList<ICardView> views = GameStatistics.AggregateCardViews(new[] { statistics, new GameStatistics(game.Clone()) });
            Assert.Equal(4, views.Single(view => view.Card.Equals(card)).Mistakes);
        }

        [Fact]
        public void CedictDictionaryIsConverted()
        {
            // With ExcludeProperNouns set the China entry is dropped, and the two readings of the
            // same word merge into one card, their meanings and readings joined by " ALSO ".
            string cedict = "# CC-CEDICT\n" +
                "中國 中国 [Zhong1 guo2] /China/\n" +
                "好 好 [hao3] /good/\n" +
                "好 好 [hao4] /to be fond of/\n";
            var converter = new CedictConverter() { ExcludeProperNouns = true };
            Deck deck = converter.Convert(converter.Cultures[0], new MemoryStream(Encoding.UTF8.GetBytes(cedict)), null);

            Card card = Assert.Single(deck.Cards);
            Assert.Equal("好", card.Word);
            Assert.Equal("good ALSO to be fond of", card.Translation);
            Assert.Equal(new[] { "Traditional", "Pinyin (Numbers)", "Pinyin (Diacritics)" }, deck.AlternativeFormDefinitions.Select(d => d.Name));
            Assert.Equal("hao3 ALSO hao4", card.AlternativeForms[deck.AlternativeFormDefinitions[1]]);
            // Tone numbers become marks: hao3 gives hǎo and hao4 gives hào.
            Assert.Equal("hǎo ALSO hào", card.AlternativeForms[deck.AlternativeFormDefinitions[2]]);
        }

        [Fact]
        public void TemplateIsGeneratedFromWordsAndElements()
        {
            // Dictionary words with frequencies 10, 20 and 30, and an element deck holding two
            // characters.
            var dictionary = new Deck(new CultureInfo("ja"));
            AlternativeFormDefinition reading = dictionary.AddAlternativeFormDefinition("Reading");
            dictionary.Add(new Card(10, "日本", "Japan", dictionary));
            dictionary.Add(new Card(20, "本日", "today", dictionary));
            dictionary.Add(new Card(30, "日曜", "Sunday", dictionary));
            dictionary.Cards[0].AlternativeForms[reading] = "にほん";
            var elements = new Deck(new CultureInfo("ja"));
            elements.Add(new Card(1, "日", "sun", elements));
            elements.Add(new Card(2, "本", "book", elements));
            Game dictionaryGame = Game.WrapDeck(dictionary, true);
            // The weighting of 5 given in the dictionary game must reach the same word in the
            // template.
            dictionaryGame.CardWeightings[dictionary.Cards[0]] = 5;
            var generator = new DictionaryTemplateGenerator(dictionaryGame, Game.WrapDeck(elements, true));

            generator.Generate(false, true, 2);
            // Generate is called twice and only the second result is checked, together with the
            // dictionary card's frequency, still 10.
            Game template = generator.Generate(false, true, 2);
            Assert.Equal(5, template.CardWeightings[template.Deck.Cards.Single(c => c.Word == "日本")]);

            // The expected words are the two made only of characters in the element deck; 日曜 is
            // absent.
            Assert.Equal(new[] { "日本", "本日" }, template.Deck.Cards.Select(c => c.Word).OrderBy(w => w));
            Assert.Equal(13, template.Deck.Cards.Single(c => c.Word == "日本").Frequency);
            Assert.Equal(10, dictionary.Cards[0].Frequency);
            string fileName = File("template.lcdeck");
            Serialization.Save(template.Deck, fileName);
            Deck loaded = Deck.Load(fileName);
            // The reading set in the dictionary must survive saving and loading the template deck.
            Assert.Equal("にほん", loaded.Cards.Single(c => c.Word == "日本").AlternativeForms[loaded.AlternativeFormDefinitions[0]]);
        }

        [Fact]
        public void SharedDecksAreListedByCultureAndName()
        {
            // The shared-deck folder is fixed by the system; the test uses a folder of its own inside it.
            string sharedFolder = Path.Combine(SharedDecks.SharedDecksPath, "core-tests-" + Guid.NewGuid().ToString("N"));
            // The loop climbs to the highest folder on the path that does not exist yet, so
            // finally removes every folder this test created, not just its own.
            string created = sharedFolder;
            while (!Directory.Exists(Path.GetDirectoryName(created)))
            {
                created = Path.GetDirectoryName(created);
            }
            Directory.CreateDirectory(sharedFolder);
            try
            {
                Serialization.Save(MakeDeck(1, "fr"), Path.Combine(sharedFolder, "c.lcdeck"));
                Serialization.Save(MakeDeck(1, "fr"), Path.Combine(sharedFolder, "b.lcdeck"));
                Serialization.Save(MakeDeck(1, "de"), Path.Combine(sharedFolder, "a.lcdeck"));
                // A file that is not a deck must be left out of the listing without making it
                // fail.
                System.IO.File.WriteAllText(Path.Combine(sharedFolder, "broken.lcdeck"), "not a deck");

                // Only decks in this test's folder are kept, since the shared folder may hold
                // others.
                var decks = SharedDecks.GetSharedDecks().Where(d => d.FileName.StartsWith(sharedFolder)).ToArray();
                // The two French decks come first in name order, then the German one; the broken
                // file does not appear.
                Assert.Equal(new[] { "b", "c", "a" }, decks.Select(d => d.Name));
                Assert.Equal("de", decks[2].Culture.Name);
            }
            finally
            {
                Directory.Delete(created, true);
            }
        }

        [Fact]
        public void DeckSourceIsPassedAsArgumentsAndReadBack()
        {
            // A temporary deck file and a named game file whose name contains a space.
            DeckSource temporary = DeckSource.CreateTempDeckSource(MakeDeck(2), false);
            var named = new DeckSource(File("my game.lcgame"));
            try
            {
                foreach (DeckSource source in new[] { temporary, named })
                {
                    // The arguments are split the way the system splits a command line.
                    string[] args = new[] { "LCDeckBrowser.exe" }.Concat(
                        Regex.Matches(source.ToString(), "\"([^\"]*)\"|(\\S+)").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)).ToArray();
                    DeckSource read = DeckSource.FromArguments(args);
                    Assert.Equal(source.FileName, read.FileName);
                    Assert.Equal(source.Type, read.Type);
                    Assert.Equal(source.IsTemporary, read.IsTemporary);
                }
                Assert.Equal(DeckSourceType.DeckFile, temporary.Type);
                Assert.Equal(DeckSourceType.CardGameDeckFile, named.Type);
                Assert.Equal(2, temporary.Load().Cards.Count);
                // A name typed relative to the current folder is held with its full path, as shortcuts and the other programs need.
                Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "animals.lcdeck"), new DeckSource("animals.lcdeck").FileName);
                // With no file argument or with two, FromArguments throws ArgumentException.
                Assert.Throws<ArgumentException>(() => DeckSource.FromArguments(new[] { "LCCardShow.exe" }));
                Assert.Throws<ArgumentException>(() => DeckSource.FromArguments(new[] { "LCCardShow.exe", "a.lcdeck", "b.lcdeck" }));
            }
            finally
            {
                System.IO.File.Delete(temporary.FileName);
            }
        }

        [Fact]
        public void TextIsTranslatedThroughTheStandInServer()
        {
            // Port 0 lets the system pick a free loopback port; the listener stops at once so the
            // translation server can bind it.
            var portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();
            string wordList = File("words.txt");
            // Tab-separated lines of language pair, text and translation, which the server looks
            // up by lowercased pair and exact text.
            System.IO.File.WriteAllText(wordList, "fr|en\tchat\tcat\nzh-cn|en\t好\tgood\n");

            // The service address sits in the library's internal settings, reached by reflection;
            // finally restores it so later tests keep the original address.
            var settings = (ApplicationSettingsBase)typeof(GoogleTranslate).Assembly.GetType("LanguageCards.Properties.Settings").GetProperty("Default").GetValue(null);
            string address = (string)settings["GoogleTranslateUrl"];
            using (new TranslationServer.TranslationServer(string.Format("http://127.0.0.1:{0}/", port), wordList))
            {
                settings["GoogleTranslateUrl"] = string.Format("http://127.0.0.1:{0}/ajax/services/language/translate", port);
                try
                {
                    var service = new GoogleTranslate("http://www.deckeditor.example", null);
                    // Passing needs fr-FR sent as the pair fr|en and zh-CHS sent as a pair that
                    // lowercases to zh-cn|en.
                    Assert.Equal("cat", service.Translate("chat", new CultureInfo("fr-FR"), new CultureInfo("en")));
                    Assert.Equal("good", service.Translate("好", new CultureInfo("zh-CHS"), new CultureInfo("en")));
                    // A word missing from the list gets the server's 404 reply, with no
                    // responseData, and the service returns an empty string.
                    Assert.Equal(string.Empty, service.Translate("chien", new CultureInfo("fr"), new CultureInfo("en")));
                }
                finally
                {
                    settings["GoogleTranslateUrl"] = address;
                }
            }
        }
    }
}
