using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using IxdaLix.General;

namespace LanguageCards.UI
{
	/// <summary>
	/// Shows the columns of a comma or tab delimited file and lets the user say what each holds
	/// (one Word and one Translation column are required).
	/// </summary>
	public class DelimitedValuesConverterDialog : Form
	{
		#region Fields

		private readonly DelimitedFieldDefinitions fieldDefinitions = new DelimitedFieldDefinitions();

		#endregion


		#region Constructors

		public DelimitedValuesConverterDialog()
		{
			Button ok = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			ok.Click += ok_Click;
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Label prompt = new Label
			{
				Text = "Choose what each column holds (one Word and one Translation column are required), or type the name of an alternative form.",
				Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top
			};
			ElementHost host = new ElementHost { Child = fieldDefinitions, Dock = DockStyle.Fill };

			Panel bottom = new Panel { Dock = DockStyle.Bottom, Height = 36 };
			bottom.Controls.Add(prompt);
			bottom.Controls.Add(ok);
			bottom.Controls.Add(cancel);
			prompt.SetBounds(8, 4, 420, 28);
			ok.SetBounds(436, 7, 75, 23);
			cancel.SetBounds(517, 7, 75, 23);

			Controls.Add(host);
			Controls.Add(bottom);

			Text = "Import Delimited File";
			ClientSize = new System.Drawing.Size(600, 400);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			AcceptButton = ok;
			CancelButton = cancel;
		}

		#endregion


		#region Properties

		/// <summary>
		/// The delimited file to read.
		/// </summary>
		public Stream Stream { get; set; }

		/// <summary>
		/// The culture of the words, whose fonts the columns are shown in.
		/// </summary>
		public CultureInfo Culture { get; set; }

		/// <summary>
		/// The encoding of the file; null to detect it from the byte order mark.
		/// </summary>
		public Encoding Encoding { get; set; }

		/// <summary>
		/// What each column holds, in column order; set when the user has pressed OK.
		/// </summary>
		public IList<DelimitedFieldDefinition> Definitions { get; private set; }

		/// <summary>
		/// The rows of the file.
		/// </summary>
		public DelimitedValues Values { get; private set; }

		#endregion


		#region Methods

		/// <summary>
		/// Reads the file and shows its columns; the file is tab delimited if its first row (the first line that is not
		/// a /* comment */) holds a tab, else comma delimited.
		/// </summary>
		/// <exception cref="FileFormatException">The rows of the file have unequal numbers of fields.</exception>
		public new DialogResult ShowDialog()
		{
			StreamReader reader = Encoding != null ? new StreamReader(Stream, Encoding) : new StreamReader(Stream, true);
			string text = reader.ReadToEnd();
			string firstRow = text.Split('\n').Select(line => line.TrimEnd('\r'))
				.FirstOrDefault(line => !line.StartsWith("/*") && !line.EndsWith("*/")) ?? string.Empty;
			Delimiter delimiter = firstRow.Contains('\t') ? Delimiter.Tab : Delimiter.Comma;

			Values = new DelimitedValues(delimiter, new StringReader(text));
			CultureDisplaySettings.GetIsolatedSettings(Culture).Update(fieldDefinitions);
			fieldDefinitions.Values = Values;
			return base.ShowDialog();
		}

		private void ok_Click(object sender, EventArgs e)
		{
			DelimitedFieldDefinition[] definitions;
			try
			{
				definitions = fieldDefinitions.GetDefinitions();
			}
			catch (InvalidOperationException error)
			{
				MessageBox.Show(this, error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			if (definitions.Count(definition => definition.Type == DelimitedFieldDefinitionType.Word) != 1
				|| definitions.Count(definition => definition.Type == DelimitedFieldDefinitionType.Translation) != 1)
			{
				MessageBox.Show(this, "Please choose one Word column and one Translation column.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			Definitions = definitions;
			DialogResult = DialogResult.OK;
		}

		#endregion
	}
}
