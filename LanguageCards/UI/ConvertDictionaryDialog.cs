/*
 * Runs a modal import dialog. The constructor fills the converter and encoding lists and restores
 * the last choices from settings. Choosing a converter rebuilds the culture list. Loading a file
 * reads it whole into a memory stream that the form keeps until it closes, and each import hands a
 * copy of it, with the chosen culture, encoding and converter, to a background worker that
 * disposes the copy. On completion the deck is stored, optionally saved, and setting DialogResult
 * to OK closes the form so the ShowDialog overload can return the deck. Closing saves the choices
 * and disposes the loaded stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using IxdaLix.Dialogs;
using IxdaLix.General;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using System.Speech.Synthesis;
using System.Speech;

namespace LanguageCards.UI
{
    /// <summary>
    /// Contains options for the conversion of a dictionary.
    /// </summary>
    public partial class ConvertDictionaryDialog : Form
    {
        /// <summary>
        /// Source file contents.
        /// </summary>
        MemoryStream source;

        /// <summary>
        /// Filename of the source file that was loaded.
        /// </summary>
        string sourceFileName;

        /// <summary>
        /// If true, the user will be prompted to save the converted deck to a file after the conversion
        /// finishes.
        /// </summary>
        bool saveToFile;

        /// <summary>
        /// Deck object which was produced by the conversion, if any (otherwise null)
        /// </summary>
        Deck deck;

        /// <summary>
        /// Initializes the <see cref="ConvertDictionaryDialog"/>.
        /// </summary>
        public ConvertDictionaryDialog()
        {
            InitializeComponent();
            // The order of these converters fixes index 0, which InitializeComboBoxes falls back
            // to when no saved converter matches.
            converter.Items.Add(new DelimitedFileConverter(this));
            converter.Items.Add(new CedictConverter());
            converter.Items.Add(new JmdictXmlConverter());
            // "Auto-detect" is item 0, the fallback for an unknown saved encoding. It matches no
            // EncodingInfo display name, so SelectedEncoding returns null for it, which
            // ConversionWorkerArguments treats as auto-detection.
            this.encoding.Items.Add("Auto-detect");
            // Display names are stored rather than EncodingInfo objects; both SelectedEncoding and
            // the saved setting match on these strings.
            foreach (var enc in Encoding.GetEncodings())
                encoding.Items.Add(enc.DisplayName);
            // Must run after the converters are added. Selecting a converter raises
            // SelectedIndexChanged, whose handler fills the culture list that InitializeComboBoxes
            // then searches.
            this.InitializeComboBoxes();
            excludeProperNouns.Checked = Properties.Settings.Default.ConvertDictionaryExcludeProperNouns;
            // Import stays disabled until loadSource_Click switches the prompter to Continue mode,
            // one of the conditions EnableDisableConvert requires.
            prompter.Text = "Please select a file to import";
        }

        /// <summary>
        /// Initializes the converter, culture, and encoding comboboxes to pick
        /// the last used values by default.
        /// </summary>
        private void InitializeComboBoxes()
        {
            // The converter is remembered by its type's full name, the same key FormClosing
            // writes; a name matching no listed converter falls back to index 0.
            string lastConverterString = Properties.Settings.Default.LastDictionaryConverter;
            IDictionaryConverter lastConverter =
                converter.Items.Cast<IDictionaryConverter>()
                .Where(conv => conv.GetType().FullName == lastConverterString).FirstOrDefault();

            if (lastConverter != null)
                converter.SelectedItem = lastConverter;
            else
                converter.SelectedIndex = 0;

            // By now the culture list holds only the cultures of the converter just selected, so a
            // saved culture that converter lacks falls back to the first sorted entry.
            string lastCultureString = Properties.Settings.Default.LastConverterCulture;
            DeckCulture lastCulture =
                culture.Items.Cast<DeckCulture>()
                .Where(cul => cul.DisplayName == lastCultureString).FirstOrDefault();

            if (lastCulture != null)
                culture.SelectedItem = lastCulture;
            else
                culture.SelectedIndex = 0;

            // Contains compares the saved string with the display names added in the constructor.
            string lastEncoding = Properties.Settings.Default.LastConverterEncoding;
            if (encoding.Items.Contains(lastEncoding))
                encoding.SelectedItem = lastEncoding;
            else
                encoding.SelectedIndex = 0;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the converter combobox.
        /// Recalculates the available cultures from the selected dictionary converter
        /// and updates the UI.
        /// If possible, the previously selected culture will be reselected.
        /// </summary>
        private void converter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Captured before Clear, because clearing the items also clears the selection.
            DeckCulture selectedCulture = (DeckCulture)culture.SelectedItem;
            culture.Items.Clear();

            if (converter.SelectedItem != null)
            {
                IDictionaryConverter converter = (IDictionaryConverter)this.converter.SelectedItem;
                culture.Items.AddRange(DeckCulture.GetDeckCultures(converter.Cultures)
                    .OrderBy(deckCulture => deckCulture).ToArray());
                // Keeps the earlier culture when the new converter offers it too; otherwise it
                // picks the first entry of the sorted list.
                if (selectedCulture != null && culture.Items.Contains(selectedCulture))
                    culture.SelectedItem = selectedCulture;
                else
                    culture.SelectedIndex = 0;
            }
            // Runs even when no converter is selected, so that Import is disabled in that case.
            this.EnableDisableConvert();
        }

        /// <summary>
        /// Handles the Click event of the loadSource control.
        /// Loads the chosen file into a MemoryStream.
        /// </summary>
        private void loadSource_Click(object sender, EventArgs e)
        {
            // The whole file is read into memory once, so later imports with other options never
            // reopen it.
            if (sourceFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                using (new WaitCursor(this))
                {
                    MemoryStream mem;
                    byte[] file;
                    mem = new MemoryStream();
                    try
                    {
                        try
                        {
                            file = File.ReadAllBytes(sourceFileDialog.FileName);
                        }
                        catch (IOException ex)
                        {
                            MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Returning leaves source, sourceFileName and the prompter unchanged,
                            // so a file loaded earlier stays usable after a failed read.
                            return;
                        }
                        mem.Write(file, 0, file.Length);
                        // Rewound so that the first reader starts at byte 0.
                        mem.Seek(0, SeekOrigin.Begin);
                        this.source = mem;
                        this.sourceFileName = sourceFileDialog.FileName;
                    }
                    catch
                    {
                        // Reached only on a failure before the stream is stored in source, such as
                        // an access error, which is not an IOException. The stream is disposed and
                        // the exception is rethrown.
                        mem.Dispose();
                        throw;
                    }
                }
                this.prompter.Display(PrompterDisplayMode.Continue, "File loaded");
                this.EnableDisableConvert();
            }
        }

        /// <summary>
        /// Handles the FormClosed event of the ConvertDictionaryDialog.
        /// Disposes the source stream, if exists.
        /// </summary>
        private void ConvertDictionaryDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // FormClosed fires after FormClosing, so the settings are already saved when the
            // buffer is released.
            if (source != null)
            {
                source.Dispose();
                source = null;
            }
        }

        /// <summary>
        /// Gets the encoding selected in the combobox.
        /// </summary>
        private Encoding SelectedEncoding
        {
            get
            {
                if (encoding.SelectedItem != null)
                {
                    // A linear search maps the chosen display name back to an encoding; if names
                    // repeat, the first match wins. "Auto-detect" matches nothing and yields null,
                    // as does an empty selection.
                    foreach (EncodingInfo encoding in Encoding.GetEncodings())
                    {
                        if (encoding.DisplayName == (string)this.encoding.SelectedItem)
                            return Encoding.GetEncoding(encoding.Name);
                    }
                    return null;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Handles the Click event of the convert button.
        /// Begins the conversion of the uploaded dictionary.
        /// </summary>
        private void convert_Click(object sender, EventArgs e)
        {
            WaitCursor wc = new WaitCursor(this);
            // Every top-level control, Import and Cancel included, stays disabled until
            // RunWorkerCompleted re-enables them. This prevents a second RunWorkerAsync, which
            // would throw while the worker is busy.
            foreach (Control con in this.Controls)
                con.Enabled = false;
            MemoryStream mem = new MemoryStream();
            try
            {
                // The worker gets its own copy, which it disposes. source is rewound and kept, so
                // the same file can be imported again.
                source.Seek(0, SeekOrigin.Begin);
                source.WriteTo(mem);
                mem.Seek(0, SeekOrigin.Begin);
                source.Seek(0, SeekOrigin.Begin);
                // Not null here: EnableDisableConvert enables Import only when a culture is
                // selected.
                DeckCulture selectedCulture = (DeckCulture)culture.SelectedItem;
                conversionWorker.RunWorkerAsync(
                    new ConversionWorkerArguments(
                    selectedCulture.Culture, mem, SelectedEncoding, (IDictionaryConverter)converter.SelectedItem));
            }
            catch (Exception)
            {
                // Disposed only when the worker never took ownership of the copy.
                mem.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Determines whether the "Convert" button should be enabled, and sets
        /// its Enabled property accordingly.
        /// </summary>
        private void EnableDisableConvert()
        {
            // Encoding is not checked, because a null encoding stands for auto-detection.
            convert.Enabled = (converter.SelectedItem != null
                && culture.SelectedItem != null
                && this.prompter.DisplayMode == PrompterDisplayMode.Continue)
                ;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the culture combo box.
        /// </summary>
        private void culture_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableDisableConvert();
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the encoding combo box.
        /// </summary>
        private void encoding_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableDisableConvert();
        }

        /// <summary>
        /// Opens the dialog to import a file.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="deck">After the dialog form, will contain the deck object resulted from the conversion,
        /// or null if no deck was converted.</param>
        public DialogResult ShowDialog(IWin32Window owner, bool saveToFile, out Deck deck)
        {
            this.saveToFile = saveToFile;
            // Reset so that a reused dialog does not return the deck of an earlier import.
            this.deck = null;
            DialogResult result = base.ShowDialog(owner);
            // Stays null after a cancel, after an error, or when the converter returned null.
            deck = this.deck;
            return result;
        }

        /// <summary>
        /// Callers that need no deck get the save prompt (saveToFile true), and the deck is
        /// discarded.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner)
        {
            Deck d;
            return this.ShowDialog(owner, true, out d);
        }

        /// <summary>
        /// Hides Form.ShowDialog() so that the parameterless call also goes through the overload
        /// that sets saveToFile and resets deck.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        #region background converter worker thread

        /// <summary>
        /// Handles the DoWork event of the conversionWorker object.
        /// Executes the conversion on the background thread.
        /// </summary>
        private void conversionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ConversionWorkerArguments arg = (ConversionWorkerArguments)e.Argument;
            try
            {
                // The option is set on the converter instance kept in the combobox, so it persists
                // on that instance between imports.
                arg.Converter.ExcludeProperNouns = excludeProperNouns.Checked;
                Deck result = arg.Converter.Convert(
                    arg.Culture, arg.InStream, arg.Encoding);
                if (result != null)
                    result.Name = Path.GetFileNameWithoutExtension(this.sourceFileName);
                // Exceptions thrown here reach RunWorkerCompleted as e.Error instead of crashing
                // the worker thread.
                e.Result = result;
            }
            finally
            {
                // Disposes the copy made in convert_Click, whether the conversion succeeds or
                // throws.
                arg.InStream.Dispose();
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the conversionWorker object.
        /// Sets the deck member to the result of the conversion.
        /// </summary>
        private void conversionWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            new WaitCursor(this).Dispose();
            foreach (Control con in this.Controls)
                con.Enabled = true;
            if (e.Error != null)
            {
                // Format errors are shown and the dialog stays open for another try; any other
                // error is rethrown on the UI thread.
                if (e.Error is FileFormatException)
                    Dialogs.ShowException(e.Error);
                else
                    throw e.Error;
                return;
            }
            // A null result leaves the dialog open with no deck and no message.
            if (e.Result != null)
            {
                deck = (Deck)e.Result;
                if (this.saveToFile)
                {
                    // Proposes the source path with the deck extension; for example, words.txt
                    // becomes words.lcdeck.
                    this.saveConvertedDialog.FileName = Path.ChangeExtension(this.sourceFileDialog.FileName, ".lcdeck");
                    // Cancelling the save still ends with DialogResult OK, and ShowDialog still
                    // returns the deck.
                    if (this.saveConvertedDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        try
                        {
                            Serialization.Save(deck, this.saveConvertedDialog.FileName);
                        }
                        catch (IOException ex)
                        {
                            Dialogs.ShowException(ex);
                            // deck is already set, so ShowDialog returns the unsaved deck even
                            // though the result is Cancel.
                            this.DialogResult = DialogResult.Cancel;
                            return;
                        }
                    }
                }
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Bundles arguments passed to the background thread doing a conversion.
        /// </summary>
        private class ConversionWorkerArguments
        {
            /// <summary>
            /// A read-only snapshot of the user's choices, taken on the UI thread before the worker
            /// starts.
            /// </summary>
            public readonly CultureInfo Culture;
            public readonly Stream InStream;
            public readonly Encoding Encoding;
            public readonly IDictionaryConverter Converter;

            /// <summary>
            /// Initializes a new instance of the <see cref="ConversionWorkerArguments"/> class.
            /// </summary>
            /// <param name="culture">Culture chosen by the user.</param>
            /// <param name="inStream">Contents of the file to convert.</param>
            /// <param name="encoding">Encoding specified by the user (if null, it will be auto-detected).</param>
            /// <param name="converter">Dictionary converter chosen by the user.</param>
            public ConversionWorkerArguments(CultureInfo culture, Stream inStream, Encoding encoding,
                IDictionaryConverter converter)
            {
                this.Culture = culture;
                this.InStream = inStream;
                this.Encoding = encoding;
                this.Converter = converter;
            }
        }

        #endregion

        /// <summary>
        /// Handles the FormClosing event of the ConvertDictionaryDialog control.
        /// Saves the user's last selected choices.
        /// </summary>
        private void ConvertDictionaryDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Writes the keys that InitializeComboBoxes matches on: the converter's type full
            // name, the culture's display name and the encoding's display name.
            Properties.Settings.Default.LastDictionaryConverter = ((IDictionaryConverter)converter.SelectedItem).GetType().FullName;
            Properties.Settings.Default.LastConverterCulture = ((DeckCulture)culture.SelectedItem).DisplayName;
            Properties.Settings.Default.LastConverterEncoding = (string)encoding.SelectedItem;
            Properties.Settings.Default.ConvertDictionaryExcludeProperNouns = excludeProperNouns.Checked;
            Properties.Settings.Default.Save();
        }
    }
}
