using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using IxdaLix.General;
using IxdaLix.WPF;

namespace LanguageCards.UI
{
	/// <summary>
	/// Interaction logic for DelimitedFieldDefinitions.xaml
	/// </summary>
	public partial class DelimitedFieldDefinitions : UserControl, ICardControl
	{
		#region Constructors

		public DelimitedFieldDefinitions()
		{
			InitializeComponent();
		}

		#endregion


		#region Fields

		/// <summary>
		/// The default width of a column
		/// </summary>
		private const double DefaultColumnWidth = 125;

		/// <summary>
		/// The delimited values to be displayed
		/// </summary>
		private DelimitedValues values;

		#endregion


		#region Properties

		/// <summary>
		/// Gets the grid view
		/// </summary>
		private GridView GridView
		{
			get { return (GridView)listView.View; }
		}

		#endregion


		#region Methods

		/// <summary>
		/// Adds a column to this instance
		/// </summary>
		/// <param name="bindingIndex">The binding index for the column</param>
		protected GridViewColumn AddColumn(int bindingIndex)
		{
			GridViewColumn column = new GridViewColumn()
			{
				Width = DefaultColumnWidth,
				Header = bindingIndex
			};
			Binding binding = new Binding(string.Format("Values[{0}]", bindingIndex));
			column.DisplayMemberBinding = binding;

			GridView.Columns.Add(column);
			return column;
		}

		#endregion


		#region ICardControl Members

		public DelimitedValues Values
		{
			get { return this.values; }
			set
			{
				this.listView.Items.Clear();
				this.GridView.Columns.Clear();

				if (value != null)
				{
					foreach (DelimitedRow row in value.Rows)
					{
						if (row.Values.Count > this.GridView.Columns.Count)
						{
							//Add the necessary columns
							for (int i = this.GridView.Columns.Count; i < row.Values.Count; i++)
							{
								this.AddColumn(i);
							}
						}

						this.listView.Items.Add(row);
					}
				}

				this.values = value;
			}
		}

		/// <summary>
		/// Creates a definition from the selected item in
		/// the combobox
		/// </summary>
		/// <param name="index">The index</param>
		/// <param name="selectedDefinition">The selected item</param>
		private DelimitedFieldDefinition CreateDefinition(int index, object selectedDefinition)
		{
			if (((ComboBoxItem)selectedDefinition).Tag != null)
			{
				ComboBoxItem selectedItem = (ComboBoxItem)selectedDefinition;
				DelimitedFieldDefinitionType type = (DelimitedFieldDefinitionType)int.Parse((string)selectedItem.Tag);
				return new DelimitedFieldDefinition(index, type, null);
			}

			throw new ArgumentException("Invalid selected definition.");
		}

		/// <summary>
		/// Gets definitions from the columns in this list
		/// </summary>
		public DelimitedFieldDefinition[] GetDefinitions()
		{
			DelimitedFieldDefinition[] definitions = new DelimitedFieldDefinition[this.GridView.Columns.Count];

			//The index for the current field definition
			int index = definitions.Length - 1;

			GridViewHeaderRowPresenter headerRow = listView.FindVisualChild<GridViewHeaderRowPresenter>();

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(headerRow); i++)
			{
				DependencyObject obj = VisualTreeHelper.GetChild(headerRow, i);

				if (obj is GridViewColumnHeader &&
					((GridViewColumnHeader)obj).Column != null)
				{
					//Get the combo box
					ComboBox cbDefinitions = obj.FindVisualChild<ComboBox>();
					DelimitedFieldDefinition newFieldDefinition;

					if (cbDefinitions.SelectedItem != null)
					{
						newFieldDefinition = this.CreateDefinition(index, cbDefinitions.SelectedItem);
					}
					else
					{
						newFieldDefinition = new DelimitedFieldDefinition(index, DelimitedFieldDefinitionType.AlternativeForm, cbDefinitions.Text);
					}

					if (definitions.FirstOrDefault(
						fieldDef => newFieldDefinition.Compare(fieldDef)) != null)
						throw new InvalidOperationException("There are duplicate field definitions.");

					//Set it in the fields
					definitions[index] = newFieldDefinition;

					if (index == 0)
						break;

					index--;
				}
			}

			return definitions;
		}

		#endregion


		/// <summary>
		/// Gets/sets the small font family
		/// </summary>
		public FontFamily SmallFontFamily
		{
			get { return this.listView.FontFamily; }
			set { this.listView.FontFamily = value; }
		}

		/// <summary>
		/// Gets/sets the small font style
		/// </summary>
		public FontStyle SmallFontStyle
		{
			get { return this.listView.FontStyle; }
			set { this.listView.FontStyle = value; }
		}

		/// <summary>
		/// Gets/sets the small font weight
		/// </summary>
		public FontWeight SmallFontWeight
		{
			get { return this.listView.FontWeight; }
			set { this.listView.FontWeight = value; }
		}

		/// <summary>
		/// Gets/sets the small font size
		/// </summary>
		public double SmallFontSize
		{
			get { return this.listView.FontSize; }
			set { this.listView.FontSize = value; }
		}

		public FontFamily LargeFontFamily
		{
			get;
			set;
		}

		public FontStyle LargeFontStyle
		{
			get;
			set;
		}

		public FontWeight LargeFontWeight
		{
			get;
			set;
		}

		public double LargeFontSize
		{
			get;
			set;
		}
	}
}
