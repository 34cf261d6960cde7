namespace LanguageCards.UI
{
    partial class ConvertDictionaryDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.converter = new System.Windows.Forms.ComboBox();
            this.culture = new System.Windows.Forms.ComboBox();
            this.encoding = new System.Windows.Forms.ComboBox();
            this.loadSource = new System.Windows.Forms.Button();
            this.convert = new System.Windows.Forms.Button();
            this.sourceFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.cancel = new System.Windows.Forms.Button();
            this.saveConvertedDialog = new System.Windows.Forms.SaveFileDialog();
            this.excludeProperNouns = new System.Windows.Forms.CheckBox();
            this.conversionWorker = new System.ComponentModel.BackgroundWorker();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.prompter = new LanguageCards.UI.Prompter();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(27, 68);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(52, 13);
            label1.TabIndex = 4;
            label1.Text = "Encoding";
            // 
            // label2
            // 
            label2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(29, 8);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(50, 13);
            label2.TabIndex = 0;
            label2.Text = "File Type";
            // 
            // label4
            // 
            label4.Anchor = System.Windows.Forms.AnchorStyles.Right;
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(24, 38);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(55, 13);
            label4.TabIndex = 2;
            label4.Text = "Language";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 26.43312F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 73.56688F));
            tableLayoutPanel1.Controls.Add(label2, 0, 0);
            tableLayoutPanel1.Controls.Add(this.converter, 1, 0);
            tableLayoutPanel1.Controls.Add(label4, 0, 1);
            tableLayoutPanel1.Controls.Add(this.culture, 1, 1);
            tableLayoutPanel1.Controls.Add(this.encoding, 1, 2);
            tableLayoutPanel1.Controls.Add(label1, 0, 2);
            tableLayoutPanel1.Location = new System.Drawing.Point(12, 56);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(314, 93);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // converter
            // 
            this.converter.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.converter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.converter.FormattingEnabled = true;
            this.converter.Location = new System.Drawing.Point(85, 4);
            this.converter.Name = "converter";
            this.converter.Size = new System.Drawing.Size(226, 21);
            this.converter.TabIndex = 1;
            this.converter.SelectedIndexChanged += new System.EventHandler(this.converter_SelectedIndexChanged);
            // 
            // culture
            // 
            this.culture.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.culture.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.culture.FormattingEnabled = true;
            this.culture.Location = new System.Drawing.Point(85, 34);
            this.culture.Name = "culture";
            this.culture.Size = new System.Drawing.Size(226, 21);
            this.culture.TabIndex = 3;
            this.culture.SelectedIndexChanged += new System.EventHandler(this.culture_SelectedIndexChanged);
            // 
            // encoding
            // 
            this.encoding.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.encoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.encoding.FormattingEnabled = true;
            this.encoding.Location = new System.Drawing.Point(85, 64);
            this.encoding.Name = "encoding";
            this.encoding.Size = new System.Drawing.Size(226, 21);
            this.encoding.TabIndex = 5;
            this.encoding.SelectedIndexChanged += new System.EventHandler(this.encoding_SelectedIndexChanged);
            // 
            // loadSource
            // 
            this.loadSource.Location = new System.Drawing.Point(12, 12);
            this.loadSource.Name = "loadSource";
            this.loadSource.Size = new System.Drawing.Size(79, 23);
            this.loadSource.TabIndex = 0;
            this.loadSource.Text = "Select File...";
            this.loadSource.UseVisualStyleBackColor = true;
            this.loadSource.Click += new System.EventHandler(this.loadSource_Click);
            // 
            // convert
            // 
            this.convert.Location = new System.Drawing.Point(91, 201);
            this.convert.Name = "convert";
            this.convert.Size = new System.Drawing.Size(75, 23);
            this.convert.TabIndex = 4;
            this.convert.Text = "Import";
            this.convert.UseVisualStyleBackColor = true;
            this.convert.Click += new System.EventHandler(this.convert_Click);
            // 
            // sourceFileDialog
            // 
            this.sourceFileDialog.Title = "Select File";
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(172, 201);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 5;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            // 
            // saveConvertedDialog
            // 
            this.saveConvertedDialog.Filter = "LanguageCards Decks|*.lcdeck";
            this.saveConvertedDialog.Title = "Convert";
            // 
            // excludeProperNouns
            // 
            this.excludeProperNouns.AutoSize = true;
            this.excludeProperNouns.Location = new System.Drawing.Point(97, 164);
            this.excludeProperNouns.Name = "excludeProperNouns";
            this.excludeProperNouns.Size = new System.Drawing.Size(129, 17);
            this.excludeProperNouns.TabIndex = 3;
            this.excludeProperNouns.Text = "Exclude proper nouns";
            this.excludeProperNouns.UseVisualStyleBackColor = true;
            // 
            // conversionWorker
            // 
            this.conversionWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.conversionWorker_DoWork);
            this.conversionWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.conversionWorker_RunWorkerCompleted);
            // 
            // elementHost1
            // 
            this.elementHost1.Location = new System.Drawing.Point(97, 12);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(200, 23);
            this.elementHost1.TabIndex = 1;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.prompter;
            // 
            // ConvertDictionaryDialog
            // 
            this.AcceptButton = this.convert;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(338, 236);
            this.ControlBox = false;
            this.Controls.Add(this.excludeProperNouns);
            this.Controls.Add(this.cancel);
            this.Controls.Add(tableLayoutPanel1);
            this.Controls.Add(this.convert);
            this.Controls.Add(this.loadSource);
            this.Controls.Add(this.elementHost1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConvertDictionaryDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Import Deck";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConvertDictionaryDialog_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConvertDictionaryDialog_FormClosing);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox encoding;
        private System.Windows.Forms.Button convert;
        private System.Windows.Forms.ComboBox converter;
        private System.Windows.Forms.Button loadSource;
        private System.Windows.Forms.ComboBox culture;
        private System.Windows.Forms.OpenFileDialog sourceFileDialog;
        private System.Windows.Forms.Button cancel;
        private System.Windows.Forms.SaveFileDialog saveConvertedDialog;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private Prompter prompter;
        private System.Windows.Forms.CheckBox excludeProperNouns;
        private System.ComponentModel.BackgroundWorker conversionWorker;
    }
}
