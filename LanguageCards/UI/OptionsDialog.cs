/*
 * Shows a modal options dialog whose main-tab checkboxes are bound to Settings.Default with
 * OnPropertyChanged, so each click writes straight into the settings. The constructor passes those
 * settings to a SettingsCache, and Cancel hands the same object to its Restore. The Fonts tab
 * hosts a WPF CultureFontsConfig that receives the culture in ShowDialog and is saved only on OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanguageCards.UI
{
    /// <summary>
    /// Two tabs, Fonts first and therefore selected at index 0, then Main Application; closing with
    /// anything but OK rolls the bound settings back from the cache taken at construction.
    /// </summary>
    public class OptionsDialog : Form
    {
        #region System Generated

        /// <summary>
        /// Never assigned in InitializeComponent, so it stays null and Dispose goes straight to the
        /// base class.
        /// </summary>
        private IContainer components;
        private Button ok;
        private CheckBox showScoreGraph;
        private CheckBox zoomScoreGraph;
        private FontDialog fontDialog;
        private Button cancel;
        private System.Windows.Forms.CheckBox showProgramManagerOnStartup;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage mainProgramPage;
        private System.Windows.Forms.TabPage fontsPage;
        private System.Windows.Forms.PictureBox showScoreGraphInfo;
        private System.Windows.Forms.CheckBox useSounds;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        /// <summary>
        /// WPF control placed in elementHost1 on the Fonts tab; it gets its culture and Topmost
        /// from ShowDialog, and Save is called only from ok_Click.
        /// </summary>
        private CultureFontsConfig cultureFontsConfig1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each bound checkbox first copies its value from Settings.Default and then gets an
        /// OnPropertyChanged binding, so a click updates the setting at once rather than when the
        /// dialog closes.
        /// </summary>
        private void InitializeComponent()
        {
            this.ok = new System.Windows.Forms.Button();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.cancel = new System.Windows.Forms.Button();
            this.showScoreGraph = new System.Windows.Forms.CheckBox();
            this.zoomScoreGraph = new System.Windows.Forms.CheckBox();
            this.showProgramManagerOnStartup = new System.Windows.Forms.CheckBox();
            this.tabs = new System.Windows.Forms.TabControl();
            this.fontsPage = new System.Windows.Forms.TabPage();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.cultureFontsConfig1 = new LanguageCards.UI.CultureFontsConfig();
            this.mainProgramPage = new System.Windows.Forms.TabPage();
            this.useSounds = new System.Windows.Forms.CheckBox();
            this.showScoreGraphInfo = new System.Windows.Forms.PictureBox();
            this.tabs.SuspendLayout();
            this.fontsPage.SuspendLayout();
            this.mainProgramPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.showScoreGraphInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // ok
            // 
            this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ok.Location = new System.Drawing.Point(134, 334);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = 1;
            this.ok.Text = "OK";
            this.ok.UseVisualStyleBackColor = true;
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // fontDialog
            // 
            this.fontDialog.AllowScriptChange = false;
            this.fontDialog.FontMustExist = true;
            this.fontDialog.ShowEffects = false;
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(215, 334);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 2;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // showScoreGraph
            // 
            this.showScoreGraph.AutoSize = true;
            this.showScoreGraph.Checked = global::LanguageCards.Properties.Settings.Default.ShowScoreGraph;
            this.showScoreGraph.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showScoreGraph.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::LanguageCards.Properties.Settings.Default, "ShowScoreGraph", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.showScoreGraph.Location = new System.Drawing.Point(12, 15);
            this.showScoreGraph.Name = "showScoreGraph";
            this.showScoreGraph.Size = new System.Drawing.Size(139, 17);
            this.showScoreGraph.TabIndex = 0;
            this.showScoreGraph.Text = "Show progress indicator";
            this.showScoreGraph.UseVisualStyleBackColor = true;
            this.showScoreGraph.CheckedChanged += new System.EventHandler(this.showScoreGraph_CheckedChanged);
            // 
            // zoomScoreGraph
            // 
            this.zoomScoreGraph.AutoSize = true;
            this.zoomScoreGraph.Checked = global::LanguageCards.Properties.Settings.Default.ZoomScoreGraph;
            this.zoomScoreGraph.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::LanguageCards.Properties.Settings.Default, "ZoomScoreGraph", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.zoomScoreGraph.Location = new System.Drawing.Point(32, 38);
            this.zoomScoreGraph.Name = "zoomScoreGraph";
            this.zoomScoreGraph.Size = new System.Drawing.Size(139, 17);
            this.zoomScoreGraph.TabIndex = 1;
            this.zoomScoreGraph.Text = "Zoom progress indicator";
            this.zoomScoreGraph.UseVisualStyleBackColor = true;
            // 
            // showProgramManagerOnStartup
            // 
            this.showProgramManagerOnStartup.AutoSize = true;
            this.showProgramManagerOnStartup.Checked = global::LanguageCards.Properties.Settings.Default.ShowProgramManagerOnStartup;
            this.showProgramManagerOnStartup.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::LanguageCards.Properties.Settings.Default, "ShowProgramManagerOnStartup", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.showProgramManagerOnStartup.Location = new System.Drawing.Point(12, 76);
            this.showProgramManagerOnStartup.Name = "showProgramManagerOnStartup";
            this.showProgramManagerOnStartup.Size = new System.Drawing.Size(190, 17);
            this.showProgramManagerOnStartup.TabIndex = 3;
            this.showProgramManagerOnStartup.Text = "Show Program Manager on startup";
            this.showProgramManagerOnStartup.UseVisualStyleBackColor = true;
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.fontsPage);
            this.tabs.Controls.Add(this.mainProgramPage);
            this.tabs.Location = new System.Drawing.Point(12, 12);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(402, 310);
            this.tabs.TabIndex = 0;
            // 
            // fontsPage
            // 
            this.fontsPage.Controls.Add(this.elementHost1);
            this.fontsPage.Location = new System.Drawing.Point(4, 22);
            this.fontsPage.Name = "fontsPage";
            this.fontsPage.Padding = new System.Windows.Forms.Padding(3);
            this.fontsPage.Size = new System.Drawing.Size(394, 284);
            this.fontsPage.TabIndex = 1;
            this.fontsPage.Text = "Fonts";
            this.fontsPage.UseVisualStyleBackColor = true;
            // 
            // elementHost1
            // 
            this.elementHost1.Location = new System.Drawing.Point(6, 6);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(382, 272);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.cultureFontsConfig1;
            // 
            // mainProgramPage
            // 
            this.mainProgramPage.Controls.Add(this.useSounds);
            this.mainProgramPage.Controls.Add(this.showScoreGraphInfo);
            this.mainProgramPage.Controls.Add(this.showScoreGraph);
            this.mainProgramPage.Controls.Add(this.zoomScoreGraph);
            this.mainProgramPage.Controls.Add(this.showProgramManagerOnStartup);
            this.mainProgramPage.Location = new System.Drawing.Point(4, 22);
            this.mainProgramPage.Name = "mainProgramPage";
            this.mainProgramPage.Padding = new System.Windows.Forms.Padding(3);
            this.mainProgramPage.Size = new System.Drawing.Size(394, 276);
            this.mainProgramPage.TabIndex = 0;
            this.mainProgramPage.Text = "Main Application";
            this.mainProgramPage.UseVisualStyleBackColor = true;
            // 
            // useSounds
            // 
            this.useSounds.AutoSize = true;
            this.useSounds.Checked = global::LanguageCards.Properties.Settings.Default.UseSounds;
            this.useSounds.CheckState = System.Windows.Forms.CheckState.Checked;
            this.useSounds.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::LanguageCards.Properties.Settings.Default, "UseSounds", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.useSounds.Location = new System.Drawing.Point(12, 99);
            this.useSounds.Name = "useSounds";
            this.useSounds.Size = new System.Drawing.Size(82, 17);
            this.useSounds.TabIndex = 13;
            this.useSounds.Text = "Use sounds";
            this.useSounds.UseVisualStyleBackColor = true;
            // 
            // showScoreGraphInfo
            // 
            this.showScoreGraphInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.showScoreGraphInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.showScoreGraphInfo.Image = global::LanguageCards.Properties.Resources.info;
            this.showScoreGraphInfo.Location = new System.Drawing.Point(157, 15);
            this.showScoreGraphInfo.Name = "showScoreGraphInfo";
            this.showScoreGraphInfo.Size = new System.Drawing.Size(16, 16);
            this.showScoreGraphInfo.TabIndex = 12;
            this.showScoreGraphInfo.TabStop = false;
            this.showScoreGraphInfo.Click += new System.EventHandler(this.showScoreGraphInfo_Click);
            // 
            // OptionsDialog
            // 
            this.AcceptButton = this.ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(424, 369);
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Options";
            this.tabs.ResumeLayout(false);
            this.fontsPage.ResumeLayout(false);
            this.mainProgramPage.ResumeLayout(false);
            this.mainProgramPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.showScoreGraphInfo)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public OptionsDialog()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the cache is built once the bound checkboxes
            // exist and before the user can change anything.
            settingsCache = new IxdaLix.General.SettingsCache(LanguageCards.Properties.Settings.Default);
        }

        #region Members

        private void cancel_Click(object sender, EventArgs e)
        {
            // Needed because the bindings have already written every click into Settings.Default
            // by the time Cancel is pressed.
            settingsCache.Restore(LanguageCards.Properties.Settings.Default);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only this overload sets SelectedCulture, so a caller that uses the inherited ShowDialog
        /// opens the Fonts tab without a culture.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, System.Globalization.CultureInfo currentCulture)
        {
            cultureFontsConfig1.SelectedCulture = currentCulture;
            // The hosted WPF control is given the form's TopMost value before the modal loop
            // starts.
            cultureFontsConfig1.Topmost = this.TopMost;
            // The OK and Cancel buttons carry DialogResult values, so pressing either ends the
            // modal loop and its value is what this returns.
            return base.ShowDialog(owner);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // Only the OK path calls Save, so font choices made before Cancel are never saved.
            cultureFontsConfig1.Save();
        }

        /// <summary>
        /// ok_Click runs before the form closes and the OK button sets DialogResult to OK, so an
        /// accepted dialog saves its fonts and skips the restore below.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The title bar's close button also ends the dialog with Cancel, without a click on
            // Cancel, so the settings the bindings have written are restored here as well.
            if (DialogResult != DialogResult.OK)
                settingsCache.Restore(LanguageCards.Properties.Settings.Default);
            base.OnFormClosed(e);
        }
        

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/sets a value indicating whether to show the main program tab
        /// </summary>
        public bool ShowMainProgramTab
        {
            get
            {
                // True while the Main Application page is in the tab strip, whichever tab is
                // selected.
                return (tabs.TabPages.Contains(this.mainProgramPage));
            }
            set
            {
                if (value)
                {
                    // The guard keeps the page from being added twice; a re-added page goes to the
                    // end, after Fonts.
                    if (!tabs.TabPages.Contains(this.mainProgramPage))
                        tabs.TabPages.Add(this.mainProgramPage);
                }
                else
                {
                    // Hiding the page leaves its checkboxes bound, so a Cancel still restores
                    // their settings.
                    tabs.TabPages.Remove(this.mainProgramPage);
                }
            }
        }
        #endregion

        /// <summary>
        /// Built in the constructor from Settings.Default and used by both restore paths.
        /// </summary>
        private IxdaLix.General.SettingsCache settingsCache;

        /// <summary>
        /// Also runs when the binding or a click changes showScoreGraph, so the zoom box follows
        /// every change.
        /// </summary>
        private void showScoreGraph_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the zoom box leaves its bound setting unchanged.
            zoomScoreGraph.Enabled = showScoreGraph.Checked;
        }

        private void showScoreGraphInfo_Click(object sender, EventArgs e)
        {
            // The info icon next to the progress checkbox passes this dialog and false to
            // Messages.ShowProgressIndicatorInfo.
            Messages.ShowProgressIndicatorInfo(this, false);
        }



    }
}
