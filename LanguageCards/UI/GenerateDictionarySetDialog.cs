/*
 * Builds a dictionary game from two loaded sources, a dictionary deck or game and an elements deck
 * or game, shows the generated cards in a searchable list, and saves the selected cards as a new
 * game file. Each load stores its result in a field and shows its "loaded" label. Generate is
 * enabled only once both labels are visible, and saving is enabled only after a generation yields
 * at least one card. The weighting, frequency, word-length and save-weightings controls are bound
 * two-way to Settings.Default properties, so changes on screen update the settings immediately.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using IxdaLix.Controls;
using IxdaLix.General;
using LanguageCards.Properties;

namespace LanguageCards.UI
{
    public class GenerateDictionarySetDialog : Form
    {
        private IContainer components;
        private Button loadDictionary;
        private Button loadElements;
        private Label dictionaryLoadedLabel;
        private Label elementsLoadedLabel;
        private CheckBox accumulateWeightings;
        private Button generate;
        private CardSearchList cardList;
        private Button saveTemplate;
        private OpenFileDialog loadDeckDialog;
        private SaveFileDialog saveTemplateDialog;
        private CheckBox accumulateFrequencies;
        private NumericUpDown maxWordLength;
        private CheckBox saveWeightings;

        /// <summary>
        /// Set by loadDictionary_Click; generate_Click reads its culture, and saveTemplate_Click
        /// copies its culture and alternative form definitions into the saved deck.
        /// </summary>
        private Game dictionaryTemplate;
        /// <summary>
        /// Set by loadElements_Click; generate_Click rejects it unless its culture equals the
        /// dictionary template's.
        /// </summary>
        private Game elementsTemplate;

        public GenerateDictionarySetDialog()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.loadDictionary = new Button();
            this.loadElements = new Button();
            this.dictionaryLoadedLabel = new Label();
            this.elementsLoadedLabel = new Label();
            this.generate = new Button();
            this.saveTemplate = new Button();
            this.loadDeckDialog = new OpenFileDialog();
            this.saveTemplateDialog = new SaveFileDialog();
            this.saveWeightings = new CheckBox();
            this.maxWordLength = new NumericUpDown();
            this.accumulateFrequencies = new CheckBox();
            this.accumulateWeightings = new CheckBox();
            this.cardList = new CardSearchList();
            Label maxWordLengthLabel = new Label();
            WindowPositionPersister windowPositionPersister = new WindowPositionPersister();
            ((ISupportInitialize)this.maxWordLength).BeginInit();
            this.SuspendLayout();
            // 
            // maxWordLengthLabel
            // 
            maxWordLengthLabel.AutoSize = true;
            maxWordLengthLabel.Location = new Point(221, 73);
            maxWordLengthLabel.Name = "maxWordLengthLabel";
            maxWordLengthLabel.Size = new Size(109, 13);
            maxWordLengthLabel.TabIndex = 6;
            maxWordLengthLabel.Text = "Maximum word length";
            // 
            // loadDictionary
            // 
            this.loadDictionary.Location = new Point(12, 12);
            this.loadDictionary.Name = "loadDictionary";
            this.loadDictionary.Size = new Size(98, 23);
            this.loadDictionary.TabIndex = 0;
            this.loadDictionary.Text = "Load Dictionary...";
            this.loadDictionary.UseVisualStyleBackColor = true;
            this.loadDictionary.Click += new EventHandler(this.loadDictionary_Click);
            // 
            // loadElements
            // 
            this.loadElements.Location = new Point(12, 41);
            this.loadElements.Name = "loadElements";
            this.loadElements.Size = new Size(98, 23);
            this.loadElements.TabIndex = 2;
            this.loadElements.Text = "Load Elements...";
            this.loadElements.UseVisualStyleBackColor = true;
            this.loadElements.Click += new EventHandler(this.loadElements_Click);
            // 
            // dictionaryLoadedLabel
            // 
            this.dictionaryLoadedLabel.AutoSize = true;
            this.dictionaryLoadedLabel.ForeColor = Color.Red;
            this.dictionaryLoadedLabel.Location = new Point(116, 17);
            this.dictionaryLoadedLabel.Name = "dictionaryLoadedLabel";
            this.dictionaryLoadedLabel.Size = new Size(89, 13);
            this.dictionaryLoadedLabel.TabIndex = 1;
            this.dictionaryLoadedLabel.Text = "Dictionary loaded";
            this.dictionaryLoadedLabel.Visible = false;
            // 
            // elementsLoadedLabel
            // 
            this.elementsLoadedLabel.AutoSize = true;
            this.elementsLoadedLabel.ForeColor = Color.Red;
            this.elementsLoadedLabel.Location = new Point(116, 46);
            this.elementsLoadedLabel.Name = "elementsLoadedLabel";
            this.elementsLoadedLabel.Size = new Size(85, 13);
            this.elementsLoadedLabel.TabIndex = 3;
            this.elementsLoadedLabel.Text = "Elements loaded";
            this.elementsLoadedLabel.Visible = false;
            // 
            // generate
            // 
            this.generate.Enabled = false;
            this.generate.Location = new Point(409, 12);
            this.generate.Name = "generate";
            this.generate.Size = new Size(75, 23);
            this.generate.TabIndex = 8;
            this.generate.Text = "Generate";
            this.generate.UseVisualStyleBackColor = true;
            this.generate.Click += new EventHandler(this.generate_Click);
            // 
            // saveTemplate
            // 
            this.saveTemplate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.saveTemplate.Enabled = false;
            this.saveTemplate.Location = new Point(12, 403);
            this.saveTemplate.Name = "saveTemplate";
            this.saveTemplate.Size = new Size(98, 23);
            this.saveTemplate.TabIndex = 10;
            this.saveTemplate.Text = "Save Template...";
            this.saveTemplate.UseVisualStyleBackColor = true;
            this.saveTemplate.Click += new EventHandler(this.saveTemplate_Click);
            // 
            // loadDeckDialog
            // 
            this.loadDeckDialog.Filter = "LanguageCards Deck Files|*.lcdeck;*.lcgame";
            this.loadDeckDialog.Title = "Load";
            // 
            // saveTemplateDialog
            // 
            this.saveTemplateDialog.DefaultExt = "lcgame";
            this.saveTemplateDialog.Filter = "LanguageCards Game Files|*.lcgame";
            this.saveTemplateDialog.Title = "Save Template";
            // 
            // saveWeightings
            // 
            this.saveWeightings.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.saveWeightings.AutoSize = true;
            this.saveWeightings.Checked = Settings.Default.GenerateDictionarySetSaveWeightings;
            this.saveWeightings.DataBindings.Add(new Binding("Checked", Settings.Default, "GenerateDictionarySetSaveWeightings", true, DataSourceUpdateMode.OnPropertyChanged));
            this.saveWeightings.Location = new Point(116, 407);
            this.saveWeightings.Name = "saveWeightings";
            this.saveWeightings.Size = new Size(104, 17);
            this.saveWeightings.TabIndex = 11;
            this.saveWeightings.Text = "Save weightings";
            this.saveWeightings.UseVisualStyleBackColor = true;
            // 
            // maxWordLength
            // 
            this.maxWordLength.DataBindings.Add(new Binding("Value", Settings.Default, "GenerateDictionarySetMaxWordLength", true, DataSourceUpdateMode.OnPropertyChanged));
            this.maxWordLength.Location = new Point(340, 71);
            this.maxWordLength.Maximum = new decimal(new int[] { 15, 0, 0, 0 });
            this.maxWordLength.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.maxWordLength.Name = "maxWordLength";
            this.maxWordLength.Size = new Size(43, 20);
            this.maxWordLength.TabIndex = 7;
            this.maxWordLength.Value = Settings.Default.GenerateDictionarySetMaxWordLength;
            // 
            // accumulateFrequencies
            // 
            this.accumulateFrequencies.AutoSize = true;
            this.accumulateFrequencies.Checked = Settings.Default.GenerateDictionarySetAccumulateFrequencies;
            this.accumulateFrequencies.DataBindings.Add(new Binding("Checked", Settings.Default, "GenerateDictionarySetAccumulateFrequencies", true, DataSourceUpdateMode.OnPropertyChanged));
            this.accumulateFrequencies.Location = new Point(224, 39);
            this.accumulateFrequencies.Name = "accumulateFrequencies";
            this.accumulateFrequencies.Size = new Size(140, 17);
            this.accumulateFrequencies.TabIndex = 5;
            this.accumulateFrequencies.Text = "Accumulate frequencies";
            this.accumulateFrequencies.UseVisualStyleBackColor = true;
            // 
            // accumulateWeightings
            // 
            this.accumulateWeightings.AutoSize = true;
            this.accumulateWeightings.Checked = Settings.Default.GenerateDictionarySetAccumulateWeightings;
            this.accumulateWeightings.DataBindings.Add(new Binding("Checked", Settings.Default, "GenerateDictionarySetAccumulateWeightings", true, DataSourceUpdateMode.OnPropertyChanged));
            this.accumulateWeightings.Location = new Point(224, 16);
            this.accumulateWeightings.Name = "accumulateWeightings";
            this.accumulateWeightings.Size = new Size(135, 17);
            this.accumulateWeightings.TabIndex = 4;
            this.accumulateWeightings.Text = "Accumulate weightings";
            this.accumulateWeightings.UseVisualStyleBackColor = true;
            // 
            // cardList
            // 
            this.cardList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cardList.EnableLargeView = true;
            this.cardList.EnableSearch = true;
            this.cardList.FocusedCardView = null;
            this.cardList.LargeFont = new Font("MingLiU_HKSCS-ExtB", 56.25f);
            this.cardList.Location = new Point(12, 113);
            this.cardList.Name = "cardList";
            this.cardList.ShowLargeView = false;
            this.cardList.ShowSearch = true;
            this.cardList.Size = new Size(472, 284);
            this.cardList.SmallFont = new Font("Microsoft YaHei", 9f);
            this.cardList.TabIndex = 9;
            // 
            // windowPositionPersister
            // 
            windowPositionPersister.Form = this;
            // 
            // GenerateDictionarySetDialog
            // 
            this.AcceptButton = this.generate;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(496, 438);
            this.Controls.Add(this.saveWeightings);
            this.Controls.Add(maxWordLengthLabel);
            this.Controls.Add(this.maxWordLength);
            this.Controls.Add(this.accumulateFrequencies);
            this.Controls.Add(this.saveTemplate);
            this.Controls.Add(this.cardList);
            this.Controls.Add(this.generate);
            this.Controls.Add(this.accumulateWeightings);
            this.Controls.Add(this.elementsLoadedLabel);
            this.Controls.Add(this.dictionaryLoadedLabel);
            this.Controls.Add(this.loadElements);
            this.Controls.Add(this.loadDictionary);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(512, 425);
            this.Name = "GenerateDictionarySetDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Generate Dictionary Set";
            ((ISupportInitialize)this.maxWordLength).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void loadDictionary_Click(object sender, EventArgs e)
        {
            if (this.loadDeckDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    using (new WaitCursor(this))
                    {
                        this.dictionaryTemplate = Game.LoadGameOrDeck(this.loadDeckDialog.FileName);
                    }
                }
                catch (Exception ex)
                {
                    // Only I/O and file-format errors are reported; the field keeps its previous
                    // value and the label state is not changed. Any other exception is rethrown.
                    if (ex is IOException || ex is FileFormatException)
                    {
                        MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else
                    {
                        throw;
                    }
                }

                this.dictionaryLoadedLabel.Visible = true;
                // The other label's visibility serves as the "other template loaded" flag, so
                // Generate turns on only when this load succeeds and the elements were already
                // loaded.
                this.generate.Enabled = this.elementsLoadedLabel.Visible;
            }
        }

        private void loadElements_Click(object sender, EventArgs e)
        {
            if (this.loadDeckDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    using (new WaitCursor(this))
                    {
                        this.elementsTemplate = Game.LoadGameOrDeck(this.loadDeckDialog.FileName);

                        this.elementsLoadedLabel.Visible = true;
                        // This mirrors the dictionary load, but these updates sit inside the try
                        // block, right after the assignment.
                        this.generate.Enabled = this.dictionaryLoadedLabel.Visible;
                    }
                }
                catch (Exception ex)
                {
                    if (ex is IOException || ex is FileFormatException)
                    {
                        MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        private void generate_Click(object sender, EventArgs e)
        {
            // Generation requires both templates to share one culture; on a mismatch both English
            // names are shown, and nothing is generated or changed.
            if (this.dictionaryTemplate.Culture.Equals(this.elementsTemplate.Culture) == false)
            {
                string message = String.Format(
                    "The dictionary and elements templates do not share the same language. The dictionary template has the language [{0}], while the elements template has the language [{1}].",
                    this.dictionaryTemplate.Culture.EnglishName,
                    this.elementsTemplate.Culture.EnglishName);
                MessageBox.Show(this, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (new WaitCursor(this))
            {
                DictionaryTemplateGenerator generator = new DictionaryTemplateGenerator(
                    this.dictionaryTemplate,
                    this.elementsTemplate);
                // The word-length limit comes from the NumericUpDown, which restricts it to 2
                // through 15, and is cast from decimal to int.
                Game dictionary = generator.Generate(
                    this.accumulateWeightings.Checked,
                    this.accumulateFrequencies.Checked,
                    (int)this.maxWordLength.Value);

                // The list takes the dictionary culture's display settings before it is refilled.
                CultureDisplaySettings.GetIsolatedSettings(this.dictionaryTemplate.Culture).Update(this.cardList);
                // This replaces any cards from an earlier generation rather than appending to
                // them.
                this.cardList.SetCardViews(GameCardView.GetCardViews(dictionary, true));

                // Saving stays disabled when generation produces no cards.
                if (this.cardList.CardViews.Count > 0)
                {
                    this.saveTemplate.Enabled = true;
                }
            }
        }

        private void saveTemplate_Click(object sender, EventArgs e)
        {
            if (this.saveTemplateDialog.ShowDialog(this) == DialogResult.OK)
            {
                using (new WaitCursor(this))
                {
                    // Forms are written by their definition's position, so the new deck takes the
                    // template's definitions in the same order.
                    Deck finalDeck = new Deck(this.dictionaryTemplate.Culture);
                    // Definitions are added by name in the template's order.
                    foreach (AlternativeFormDefinition definition in this.dictionaryTemplate.Deck.AlternativeFormDefinitions)
                    {
                        finalDeck.AddAlternativeFormDefinition(definition.Name);
                    }
                    // Only the cards the user selected in the list are saved, not every generated
                    // card.
                    finalDeck.AddRange(CardView.GetCards(this.cardList.SelectedCardViews));
                    Game finalDictionary = Game.WrapDeck(finalDeck, true);
                    if (this.saveWeightings.Checked)
                    {
                        // The chosen cards keep the weightings that Generate gave them.
                        foreach (ICardView cardView in this.cardList.SelectedCardViews)
                        {
                            finalDictionary.CardWeightings[cardView.Card] = cardView.Weighting;
                        }
                    }

                    try
                    {
                        // Only IOException is caught here; on failure the error is shown and
                        // nothing else changes, so the user can choose another file.
                        Serialization.Save(finalDictionary, this.saveTemplateDialog.FileName);
                    }
                    catch (IOException ex)
                    {
                        MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
        }
    }
}
