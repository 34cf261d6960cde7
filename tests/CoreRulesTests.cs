/*
 * Checks the rules the core keeps on bad input and in card selection: malformed deck, game and
 * program files must raise FileFormatException, a save that cannot replace its file must leave the
 * folder unchanged and work when retried, card ranges must skip their exclusions, and the
 * working-set selectors must move cards by score. Decks come from CoreTests.MakeDeck. Games are
 * written to UTF-8 text so one element can be damaged by string replacement and then read back
 * through ToStream. Each test that touches the disk uses its own temporary file or folder and
 * removes it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using IxdaLix.General;
using LanguageCards;
using Xunit;

namespace LanguageCards.Tests
{
    /// <summary>
    /// The rules and error paths that the core jobs rest on.
    /// </summary>
    public class CoreRulesTests
    {
        /// <summary>
        /// Writes the game to memory and returns the XML as text, so a test can change one element
        /// by string replacement before reading it back.
        /// </summary>
        private static string WriteGame(Game game)
        {
            using (var stream = new MemoryStream())
            {
                Serialization.Write(game, stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static Stream ToStream(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void MalformedFilesGiveFileFormatException()
        {
            // An empty deck element, a card holding only its word, and text that is not XML must
            // each fail as a format error, not with a general exception.
            Assert.Throws<FileFormatException>(() => Deck.Read(ToStream("<Deck Language=\"fr\" />")));
            Assert.Throws<FileFormatException>(() => Deck.Read(ToStream("<Deck Language=\"fr\"><Card><Word>a</Word></Card></Deck>")));
            Assert.Throws<FileFormatException>(() => Deck.Read(ToStream("not a deck")));

            // The game of a three-card deck is damaged three ways: an unknown selector element,
            // two weightings for three cards, and a range end of 7 when the last card index is 2.
            // Each must be refused on read.
            string game = WriteGame(Game.WrapDeck(CoreTests.MakeDeck(3), true));
            Assert.Throws<FileFormatException>(() => Game.Read(ToStream(game.Replace("DefaultCardSelector>", "UnknownSelector>")), null));
            Assert.Throws<FileFormatException>(() => Game.Read(ToStream(game.Replace("<CardWeightings>0,0,0<", "<CardWeightings>0,0<")), null));
            Assert.Throws<FileFormatException>(() => Game.Read(ToStream(game.Replace("<End>2</End>", "<End>7</End>")), null));

            // A temporary file of plain text checks that Program.Load reports a bad program file
            // the same way.
            string program = Path.GetTempFileName();
            try
            {
                System.IO.File.WriteAllText(program, "not a program");
                Assert.Throws<FileFormatException>(() => Program.Load(program));
            }
            finally
            {
                System.IO.File.Delete(program);
            }
        }

        [Fact]
        public void ProgramSaveThatCannotReplaceTheFileCanBeDoneAgain()
        {
            // A folder of its own lets Directory.GetFiles prove that the failed save left no extra
            // file behind.
            string folder = Path.Combine(Path.GetTempPath(), "core-rules-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string fileName = Path.Combine(folder, "study.lcprog");
                using (Program program = Program.Create(fileName))
                {
                    // The first save creates the file, so the lock below has a file to hold.
                    program.Save();
                    program.AddDeck(CoreTests.MakeDeck(2));
                    // Another program holds the file.
                    using (new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        // Opening the file with FileShare.None makes the second save fail with
                        // IOException while the lock is held.
                        Assert.Throws<IOException>(() => program.Save());
                    }
                    Assert.Equal(new[] { fileName }, Directory.GetFiles(folder));
                    // Once the lock is gone the same save must succeed; Load then finds the
                    // two-card deck added before the failure, so the change was not lost.
                    program.Save();
                }
                using (Program program = Program.Load(fileName))
                {
                    Assert.Equal(2, program.Decks.Single().Cards.Count);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CardRangeLeavesOutItsExclusions()
        {
            Deck deck = CoreTests.MakeDeck(10);
            // Range 1 to 8 with the inclusive exclusions 2-3 and 6-6: indices 1..8 without 2, 3
            // and 6 leave 1, 4, 5, 7, 8, and since MakeDeck names card i "word" + i the copied
            // words follow.
            var range = Serialization.Read<CardRange>(ToStream("<CardRange><Start>1</Start><End>8</End><Exclusions>2-3,6-6</Exclusions></CardRange>"));
            Assert.Equal(new[] { 1, 4, 5, 7, 8 }, range.GetCardIndices());
            Assert.Equal(new[] { "word1", "word4", "word5", "word7", "word8" }, range.CopyCards(deck.Cards).Select(c => c.Word));
            Assert.Equal("1-8, Exclusions: 2-3,6-6", range.ToString());

            // An exclusion reaching 9, past the range end 8, fails as a format error on read,
            // while the constructor rejects an exclusion starting at 0, below the start 1, with
            // ArgumentException.
            Assert.Throws<FileFormatException>(() => Serialization.Read<CardRange>(ToStream("<CardRange><Start>1</Start><End>8</End><Exclusions>7-9</Exclusions></CardRange>")));
            Assert.Throws<ArgumentException>(() => new CardRange(1, 8, new[] { new CardRange.Exclusion(0, 2) }));

            // A game over a range plays only the cards of the range.
            var game = new Game();
            // Cards are bound first and the selection second; the game then holds only the five
            // range cards, and so does its selector.
            game.BindToCards(deck, false, new CardWeightings(deck.Cards));
            game.BindToSelection(range, new DefaultCardSelector());
            Assert.Equal(range.CopyCards(deck.Cards), game.Cards);
            Assert.Equal(5, game.CardSelector.AllCards.Count);

            // A deck opened as a game without the whole deck gets the first 300 cards; its selector is set up for them.
            Game wrapped = Game.WrapDeck(CoreTests.MakeDeck(301), false);
            Assert.Equal(300, wrapped.CardSelector.AllCards.Count);
            Assert.Equal(0, wrapped.CardSelector.GetCardsSeen());
        }

        [Fact]
        public void WorkingSetPromotesAndDemotesCards()
        {
            Deck deck = CoreTests.MakeDeck(12);
            var game = new Game();
            game.BindToCards(deck, false, new CardWeightings(deck.Cards));
            // Working set of five cards that discards a card once it reaches the top score.
            var workingSet = new WorkingSet(5) { DiscardCards = true };
            game.BindToSelection(new CardRange(0, 11, deck), workingSet);

            var choices = new List<Card>();
            // GetNext fills the list with the other cards to choose from: four, one less than the
            // working set's size.
            Card card = workingSet.GetNext(choices);
            Assert.Equal(4, choices.Count);

            // The score goes down to -1 and no further; every wrong answer is a mistake.
            for (int i = 0; i < 3; i++)
            {
                // Three demotions from a new card stop the score at -1 yet count three mistakes.
                workingSet.Demote(card);
            }
            Assert.Equal("Card score: -1", workingSet.GetScore(card)[0]);
            Assert.Equal(3, workingSet.Mistakes[card]);

            // At the top score the card leaves the working set for another card.
            for (int i = 0; i < 4; i++)
            {
                // From -1, four promotions reach the top score; with the three demotions that
                // makes seven turns.
                workingSet.Promote(card);
            }
            Assert.Equal(7, workingSet.TotalTurns);
            var workingCards = new List<Card>();
            // The next draw plus the four choices give the five working cards, and the promoted
            // card is no longer among them.
            Card next = workingSet.GetNext(workingCards);
            workingCards.Add(next);
            Assert.Equal(5, workingCards.Count);
            Assert.DoesNotContain(card, workingCards);

            // A game keeps the state of its working set when it is copied.
            Game clone = game.Clone();
            Assert.False(clone.UsesSharedDeck);
            var cloneCards = new List<Card>();
            // The clone's first draw yields the same five cards; sorting by word makes the
            // comparison independent of order.
            cloneCards.Add(clone.CardSelector.GetNext(cloneCards));
            Assert.Equal(workingCards.OrderBy(c => c.Word), cloneCards.OrderBy(c => c.Word));

            // A range of five cards, exactly the working set's size, is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => game.BindToSelection(new CardRange(0, 4, deck), new WorkingSet(5)));
        }

        [Fact]
        public void NestedWorkingSetKeepsACardThatLeavesTheOuterCircleWhenNotDiscarding()
        {
            Deck deck = CoreTests.MakeDeck(8);
            var game = new Game();
            game.BindToCards(deck, false, new CardWeightings(deck.Cards));
            // Nested working set built with 5 and 7, over an eight-card range.
            var nestedSet = new NestedWorkingSet(5, 7);
            game.BindToSelection(new CardRange(0, 7, deck), nestedSet);

            // Three times at the top inner score take the card to the top outer score, out of the outer circle.
            Card card = nestedSet.GetNext(new List<Card>());
            // Each round demotes five times, then promotes four times; three rounds take the card
            // out of the outer circle.
            for (int round = 0; round < 3; round++)
            {
                for (int i = 0; i < 5; i++)
                {
                    nestedSet.Demote(card);
                }
                for (int i = 0; i < 4; i++)
                {
                    nestedSet.Promote(card);
                }
            }

            // Not discarded, it goes back among the other cards (or straight back into the outer circle).
            Func<string, IEnumerable<Card>> cards = name => ((ReferenceList<Card>)nestedSet.GetType()
                .GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(nestedSet)).Dereferenced;
            Assert.Contains(card, cards("OuterCards").Concat(cards("OtherCards")));
            // Every deck card is still in one of the two lists, so leaving the outer circle lost
            // no card.
            Assert.Equal(deck.Cards.Count, cards("OuterCards").Concat(cards("OtherCards")).Distinct().Count());
        }
    }
}
