/*
 * Opens the library's Windows Forms controls and dialogs on a shown form and drives them as a user
 * would: clicks through PerformClick, file dialogs answered by a timer, and private fields and
 * protected methods reached by reflection. The constructor gives each test a fresh temporary
 * folder, which Dispose deletes with its contents. MakeDeck builds the same three-card French deck
 * with one plural form for every test. The static constructor hooks assembly resolution before the
 * first test instance exists, so loading the card list controls does not fail for lack of
 * PresentationCore.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxdaLix.General;
using LanguageCards;
using LanguageCards.UI;
using Xunit;

namespace LanguageCards.Tests
{
    /// <summary>
    /// The Windows Forms screens of the library that host no WPF, opened under Mono and Xvfb.
    /// </summary>
    [Collection("WinForms")]
    public class WinFormsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so each test writes into its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "winforms-tests-" + Guid.NewGuid().ToString("N"));

        static WinFormsTests()
        {
            // Mono has no WPF. CardSearchList implements ICardControl, whose members have WPF font types,
            // so Mono must resolve those types to load the class: an empty stand-in type of each name does.
            System.Reflection.Emit.AssemblyBuilder presentationCore = null;
            // Every failed assembly load in the domain passes through this handler; other names
            // return null, so their loads fail as they would without it.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                if (!e.Name.StartsWith("PresentationCore,"))
                {
                    return null;
                }
                // The assembly is built once and kept in the captured variable, so later requests
                // get the same assembly and its types keep one identity.
                if (presentationCore == null)
                {
                    // Takes the full requested name and, with Run access, exists only in memory.
                    presentationCore = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(e.Name), System.Reflection.Emit.AssemblyBuilderAccess.Run);
                    var module = presentationCore.DefineDynamicModule("PresentationCore");
                    module.DefineType("System.Windows.Media.FontFamily", TypeAttributes.Public).CreateType();
                    // Derived from ValueType and sealed, FontStyle and FontWeight are value types,
                    // while FontFamily above is a class.
                    module.DefineType("System.Windows.FontStyle", TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType)).CreateType();
                    module.DefineType("System.Windows.FontWeight", TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType)).CreateType();
                }
                return presentationCore;
            };
        }

        public WinFormsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static Deck MakeDeck()
        {
            var deck = new Deck(new CultureInfo("fr"));
            AlternativeFormDefinition plural = deck.AddAlternativeFormDefinition("Plural");
            deck.Add(new Card(1, "chat", "cat", deck));
            deck.Add(new Card(2, "chien", "dog", deck));
            deck.Add(new Card(3, "chapeau", "hat", deck));
            // Cards[2] is chapeau, the third card added; its plural is the form the list and the
            // saved game show later.
            deck.Cards[2].AlternativeForms[plural] = "chapeaux";
            return deck;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; Single fails the test if no control of that type has the
            // name, or more than one does.
            return parent.Controls.Find(name, true).OfType<T>().Single();
        }

        /// <summary>
        /// Presses the Open or Save button of the file dialog that the next click opens, once it shows.
        /// </summary>
        private static void AnswerFileDialog(Form owner, string fieldName, string fileName, string button)
        {
            // Reads the form's private dialog field by name and sets the file the dialog will
            // return.
            var fileDialog = (FileDialog)owner.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
            fileDialog.FileName = fileName;
            // A Windows Forms timer ticks through the message loop, which keeps running while the
            // modal dialog blocks the click, so it can find that dialog.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                // OpenForms is copied before searching, and the first modal form open is taken to
                // be the file dialog.
                Form dialog = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(form => form.Modal);
                if (dialog != null)
                {
                    // Disposing stops the timer, so a later tick cannot press a button on another
                    // dialog.
                    timer.Dispose();
                    // The button is matched by its caption, which must be exactly the text passed
                    // in.
                    dialog.Controls.Cast<Control>().OfType<Button>().Single(b => b.Text == button).PerformClick();
                }
            };
            timer.Start();
        }

        [Fact]
        public void CardSearchListShowsCardViewsAndFindsEachHitOnce()
        {
            using (var form = new Form())
            {
                var list = new CardSearchList { Dock = DockStyle.Fill };
                form.Controls.Add(list);
                form.Show();
                list.SetCardViews(GameCardView.GetCardViews(Game.WrapDeck(MakeDeck(), true), true));
                var items = Find<ListView>(list, "cardList").Items.Cast<ListViewItem>().ToList();
                // Column 1 of each row holds the word; column 6 holds the plural form, filled only
                // for chapeau.
                Assert.Equal(new[] { "chat", "chien", "chapeau" }, items.Select(item => item.SubItems[1].Text));
                Assert.Equal("chapeaux", items[2].SubItems[6].Text);

                // "hat" is in the word of the first card and the translation of the third.
                Find<TextBox>(list, "searchText").Text = "hat";
                Button search = Find<Button>(list, "search");
                search.PerformClick();
                // Searching twice checks that a repeated search keeps each hit once; found rows
                // get state image 0 and the others -1.
                search.PerformClick();
                Assert.Equal(new[] { 0, -1, 0 }, items.Select(item => item.StateImageIndex));
                // foundItems is private; reading it shows it holds just the two hits, in deck
                // order.
                var foundItems = (List<ListViewItem>)typeof(CardSearchList).GetField("foundItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
                Assert.Equal(new[] { items[0], items[2] }, foundItems);

                // Sorted by word, a range still selects the cards by their place in the deck.
                var cardList = Find<ListView>(list, "cardList");
                // OnColumnClick is protected, so reflection raises the click on column 1 that
                // sorts by word, putting chapeau first.
                typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cardList, new object[] { new ColumnClickEventArgs(1) });
                Assert.Equal("chapeau", cardList.Items[0].SubItems[1].Text);
                // Range 0 to 0 with no exclusions picks the first card of the deck, chat, even
                // though chapeau is now the first row shown.
                list.SetCardRange(new CardRange(0, 0, new CardRange.Exclusion[0]));
                Assert.Equal("chat", list.SelectedCardViews.Single().Card.Word);
            }
        }

        [Fact]
        public void ProgramTreeViewShowsTheDecksAndRunsOfAProgram()
        {
            // The program file lies in the per-test folder; the root node later shows its name
            // without the extension, study.
            using (Program program = Program.Create(Path.Combine(folder, "study.lcprog")))
            using (var form = new Form())
            {
                Deck deck = MakeDeck();
                deck.Name = "French";
                program.AddDeck(deck);
                var run = new Run("Week 1");
                Game game = Game.WrapDeck(deck, true);
                game.Name = "First";
                run.Add(game);
                program.AddRun(run);

                var view = new ProgramTreeView { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                form.Show();
                var selections = new List<AfterSelectProgramItemEventArgs>();
                view.AfterSelectProgramItem += (sender, e) => selections.Add(e);
                // The handler is attached before Program is set, so the root selection that
                // setting the program raises is recorded.
                view.Program = program;

                var tree = (TreeView)view.Controls[0];
                Assert.Equal(5, tree.ImageList.Images.Count);
                TreeNode root = tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("study", root.Text);
                Assert.Equal(new[] { "Decks", "Runs" }, root.Nodes.Cast<TreeNode>().Select(node => node.Text));
                Assert.Equal("French", root.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal(ProgramItemType.Program, selections.Single().SelectedItemType);

                // Root, then Runs, then Week 1, then its only game, First.
                tree.SelectedNode = root.Nodes[1].Nodes[0].Nodes[0];
                Assert.Equal(ProgramItemType.Game, view.SelectedLevel);
                Assert.Same(run, view.SelectedRun);
                Assert.Same(game, selections.Last().SelectedItem);
            }
        }

        [Fact]
        public void GenerateDictionarySetDialogLoadsATemplateAndSavesOneThatLoadsBackWithItsWeightings()
        {
            string templateFileName = Path.Combine(folder, "dictionary.lcdeck");
            string savedFileName = Path.Combine(folder, "saved.lcgame");
            // The deck is saved as the template that the Open dialog will pick.
            Serialization.Save(MakeDeck(), templateFileName);
            using (var dialog = new GenerateDictionarySetDialog())
            {
                dialog.Show();
                // Armed before the click, since the click blocks in the modal dialog until the
                // timer presses Open.
                AnswerFileDialog(dialog, "loadDeckDialog", templateFileName, "Open");
                Find<Button>(dialog, "loadDictionary").PerformClick();
                Assert.True(Find<Label>(dialog, "dictionaryLoadedLabel").Visible);

                // Generate needs WPF fonts; the list gets the cards it would show, with weightings, and two of them are chosen.
                var cardList = Find<CardSearchList>(dialog, "cardList");
                // The template is loaded again as a game to feed the list directly; chien gets
                // weighting 4 and chapeau 7.
                Game generated = Game.LoadGameOrDeck(templateFileName);
                generated.CardWeightings[generated.Cards[1]] = 4;
                generated.CardWeightings[generated.Cards[2]] = 7;
                cardList.SetCardViews(GameCardView.GetCardViews(generated, true));
                Find<CheckBox>(dialog, "saveWeightings").Checked = true;
                // Range 1 to 2 selects chien and chapeau by deck position, the two weighted cards.
                cardList.SetCardRange(new CardRange(1, 2, new CardRange.Exclusion[0]));
                Button saveTemplate = Find<Button>(dialog, "saveTemplate");
                // Enabled directly because Generate is not run here.
                saveTemplate.Enabled = true;
                AnswerFileDialog(dialog, "saveTemplateDialog", savedFileName, "Save");
                saveTemplate.PerformClick();
            }

            // Loaded after the using block has disposed the dialog, so only what reached the file
            // is checked.
            Game saved = Game.LoadGameOrDeck(savedFileName);
            Assert.Equal("fr", saved.Culture.Name);
            // Sorted descending because the saved card order is not asserted; chien sorts after
            // chapeau.
            Assert.Equal(new[] { "chien", "chapeau" }, saved.Cards.Select(card => card.Word).OrderByDescending(word => word));
            Assert.Equal("chapeaux", saved.Deck.Cards.Single(card => card.Word == "chapeau").AlternativeForms.Values.Single());
            // Each word's card is looked up in the saved game and its weighting read, expecting 4
            // for chien and 7 for chapeau.
            Assert.Equal(new[] { 4, 7 }, new[] { "chien", "chapeau" }.Select(word => saved.CardWeightings[saved.Cards.Single(card => card.Word == word)]));
        }
    }
}
