/*
 * A Windows Forms user control that lists card views in a details list view and lets the user
 * search, sort and select them, with a large view of the focused card below the list. SetCardViews
 * fills the list and its private mirror of card views; the list's selection events keep a second
 * mirror of the selected views, refresh the large view and raise CardViewSelectionChanged. Search
 * marks matching rows with a state image and walks through them with the previous and next
 * buttons. GetCardRange and SetCardRange turn the selection into a CardRange and back, using the
 * 1-based index text that each row carries. The Show and Enable flags decide which rows of the
 * main three-row table the list covers, and the ICardControl members expose the two fonts in WPF
 * units.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxdaLix.General;

namespace LanguageCards.UI
{
	/// <summary>
	/// The shape of every row is fixed by GetCardViewItem: six sub-items in the order of the
	/// CompareField values, followed by one sub-item per tagged alternative-form column.
	/// </summary>
	public class CardSearchList : UserControl, ICardControl
	{
		/// <summary>
		/// The button text switches between these two strings whenever ShowLargeView changes.
		/// </summary>
		private const string ContractLargeViewText = "<< Large View";
		private const string ExpandLargeViewText = ">> Large View";

		/// <summary>
		/// The read-only wrappers below wrap these same lists, so callers see later changes without
		/// receiving a new collection.
		/// </summary>
		private List<ICardView> cardViews = new List<ICardView>();
		private ReadOnlyCollection<ICardView> readOnlyCardViews;

		private List<ICardView> selectedCardViews = new List<ICardView>();
		private ReadOnlyCollection<ICardView> readOnlySelectedCardViews;

		/// <summary>
		/// Rows matched by the last search, in list order; foundIndex is the position among them
		/// that was last scrolled into view, and -1 means none.
		/// </summary>
		private List<ListViewItem> foundItems = new List<ListViewItem>();
		private int foundIndex = -1;

		/// <summary>
		/// A Show flag can only be true while its matching Enable flag is true, because the Show
		/// setters AND the two together.
		/// </summary>
		private bool showSearch = true;
		private bool showLargeView = true;

		private bool enableSearch = true;
		private bool enableLargeView = true;

		/// <summary>
		/// The initial sizes in WPF units are 75 for the large font (56.25 * 96 / 72) and 15 for
		/// the small font.
		/// </summary>
		private Font largeFont = new Font("MingLiU_HKSCS-ExtB", 56.25f);
		private Font smallFont = new Font("MingLiU_HKSCS-ExtB", 11.25f);

		private IContainer components;
		private ListView cardList;
		private ColumnHeader word;
		private ColumnHeader frequency;
		private ColumnHeader translation;
		private TextBox searchText;
		private Button search;
		private ImageList stateImages;
		private ColumnHeader index;
		private ColumnHeader mistakes;
		private Label cardsSelected;
		private Button previous;
		private Button next;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem selectAllToolStripMenuItem;
		private ToolStripMenuItem invertSelectionToolStripMenuItem;
		private ToolStripMenuItem deselectToolStripMenuItem;
		private TableLayoutPanel largeViewLayoutPanel;
		private TextBox cardTranslation;
		private TextBox cardLarge;
		private Button expandContractLargeView;
		private TableLayoutPanel mainTableLayoutPanel;
		private Panel searchPanel;
		private Panel listPanel;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem searchToolStripMenuItem;
		private ToolStripMenuItem largeViewToolStripMenuItem;
		private ColumnHeader weighting;

		public CardSearchList()
		{
			InitializeComponent();
			readOnlyCardViews = new ReadOnlyCollection<ICardView>(cardViews);
			readOnlySelectedCardViews = new ReadOnlyCollection<ICardView>(selectedCardViews);
		}

		/// <summary>
		/// The main table has a search row, a list row and a large-view row. When search is hidden
		/// the list moves up to row 0 and takes the freed row as well, so its span is 1, 2 or 3
		/// depending on both flags. Both setters recompute the span from the other flag, so the
		/// flags can be set in either order.
		/// </summary>
		public bool ShowSearch
		{
			get { return showSearch; }
			set
			{
				showSearch = value && EnableSearch;
				if (showSearch)
				{
					searchPanel.Visible = true;
					mainTableLayoutPanel.SetRow(listPanel, 1);
					mainTableLayoutPanel.SetRowSpan(listPanel, ShowLargeView ? 1 : 2);
					searchToolStripMenuItem.Checked = true;
				}
				else
				{
					searchPanel.Visible = false;
					mainTableLayoutPanel.SetRow(listPanel, 0);
					mainTableLayoutPanel.SetRowSpan(listPanel, ShowLargeView ? 2 : 3);
					searchToolStripMenuItem.Checked = false;
				}
			}
		}

		public bool ShowLargeView
		{
			get { return showLargeView; }
			set
			{
				showLargeView = value && EnableLargeView;
				if (showLargeView)
				{
					largeViewLayoutPanel.Visible = true;
					mainTableLayoutPanel.SetRowSpan(listPanel, ShowSearch ? 1 : 2);
					expandContractLargeView.Text = ContractLargeViewText;
					largeViewToolStripMenuItem.Checked = true;
				}
				else
				{
					largeViewLayoutPanel.Visible = false;
					mainTableLayoutPanel.SetRowSpan(listPanel, ShowSearch ? 2 : 3);
					expandContractLargeView.Text = ExpandLargeViewText;
					largeViewToolStripMenuItem.Checked = false;
				}
			}
		}

		/// <summary>
		/// The separator stays visible while either menu item is visible. Disabling search also
		/// hides it, because ShowSearch refuses true while search is disabled.
		/// </summary>
		public bool EnableSearch
		{
			get { return enableSearch; }
			set
			{
				enableSearch = value;
				searchToolStripMenuItem.Visible = value;
				toolStripSeparator1.Visible = value || EnableLargeView;
				if (!value)
				{
					ShowSearch = false;
				}
			}
		}

		public bool EnableLargeView
		{
			get { return enableLargeView; }
			set
			{
				enableLargeView = value;
				largeViewToolStripMenuItem.Visible = value;
				toolStripSeparator1.Visible = value || EnableSearch;
				expandContractLargeView.Visible = value;
				if (!value)
				{
					ShowLargeView = false;
				}
			}
		}

		/// <summary>
		/// The large font is applied only to the large word box; SmallFont is applied to both the
		/// list and the translation box.
		/// </summary>
		public Font LargeFont
		{
			get { return largeFont; }
			set
			{
				largeFont = value;
				cardLarge.Font = largeFont;
			}
		}

		public Font SmallFont
		{
			get { return smallFont; }
			set
			{
				smallFont = value;
				cardTranslation.Font = smallFont;
				cardList.Font = smallFont;
			}
		}

		#region ICardControl Members

		// The WPF members map onto the two Windows Forms fonts: WPF sizes are in 1/96 inch, Windows
		// Forms sizes in points (1/72 inch).
		public System.Windows.Media.FontFamily SmallFontFamily
		{
			get { return new System.Windows.Media.FontFamily(SmallFont.FontFamily.Name); }
			set { SmallFont = new Font(value.Source, SmallFont.SizeInPoints, SmallFont.Style); }
		}

		/// <summary>
		/// Any style other than Normal, including Oblique, turns into an italic Windows Forms font.
		/// </summary>
		public System.Windows.FontStyle SmallFontStyle
		{
			get { return SmallFont.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal; }
			set { SmallFont = new Font(SmallFont, ChangeStyle(SmallFont.Style, FontStyle.Italic, value != System.Windows.FontStyles.Normal)); }
		}

		public System.Windows.FontWeight SmallFontWeight
		{
			get { return SmallFont.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal; }
			// Weights of SemiBold or heavier become Bold and lighter weights drop Bold, so a value
			// of Medium reads back as Normal.
			set { SmallFont = new Font(SmallFont, ChangeStyle(SmallFont.Style, FontStyle.Bold, value >= System.Windows.FontWeights.SemiBold)); }
		}

		public double SmallFontSize
		{
			// Converts from points to WPF units; for example, 11.25 pt gives 15, and setting 15
			// gives back 11.25 pt.
			get { return SmallFont.SizeInPoints * 96 / 72; }
			set { SmallFont = new Font(SmallFont.FontFamily, (float)(value * 72 / 96), SmallFont.Style); }
		}

		public System.Windows.Media.FontFamily LargeFontFamily
		{
			get { return new System.Windows.Media.FontFamily(LargeFont.FontFamily.Name); }
			set { LargeFont = new Font(value.Source, LargeFont.SizeInPoints, LargeFont.Style); }
		}

		public System.Windows.FontStyle LargeFontStyle
		{
			get { return LargeFont.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal; }
			set { LargeFont = new Font(LargeFont, ChangeStyle(LargeFont.Style, FontStyle.Italic, value != System.Windows.FontStyles.Normal)); }
		}

		public System.Windows.FontWeight LargeFontWeight
		{
			get { return LargeFont.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal; }
			set { LargeFont = new Font(LargeFont, ChangeStyle(LargeFont.Style, FontStyle.Bold, value >= System.Windows.FontWeights.SemiBold)); }
		}

		public double LargeFontSize
		{
			get { return LargeFont.SizeInPoints * 96 / 72; }
			set { LargeFont = new Font(LargeFont.FontFamily, (float)(value * 72 / 96), LargeFont.Style); }
		}

		/// <summary>
		/// Sets or clears a single flag and leaves the rest unchanged; for example, Bold|Italic
		/// with flag Italic and set false returns Bold.
		/// </summary>
		private static FontStyle ChangeStyle(FontStyle style, FontStyle flag, bool set)
		{
			return set ? (style | flag) : (style & ~flag);
		}
		#endregion

		public IList<ICardView> CardViews
		{
			get { return readOnlyCardViews; }
		}

		/// <summary>
		/// Resets the search position and disables navigation; the row markers stay in place until
		/// the next search rewrites every row.
		/// </summary>
		private void ClearSearch()
		{
			foundIndex = -1;
			foundItems.Clear();
			previous.Enabled = false;
			next.Enabled = false;
		}

		public IList<ICardView> SelectedCardViews
		{
			get { return readOnlySelectedCardViews; }
		}

		public ICardView FocusedCardView
		{
			get
			{
				if (cardList.FocusedItem != null)
				{
					return (ICardView)cardList.FocusedItem.Tag;
				}
				else
				{
					return null;
				}
			}
			// The match is by reference against each row's Tag; when no row holds the value, the
			// focus is left as it was.
			set
			{
				if (value != null)
				{
					foreach (var item in cardList.Items.Cast<ListViewItem>())
					{
						if ((ICardView)item.Tag == value)
						{
							cardList.FocusedItem = item;
							break;
						}
					}
				}
				else
				{
					cardList.FocusedItem = null;
				}
			}
		}

		/// <summary>
		/// The first column holds index + 1 as text, so the first card shows "1". GetCardRange and
		/// the Index comparer parse this text back.
		/// </summary>
		private ListViewItem GetCardViewItem(ICardView cardView, int index)
		{
			var item = new ListViewItem(new string[] { (index + 1).ToString(), cardView.Card.Word, cardView.Card.Frequency.ToString(), cardView.Card.Translation, cardView.Mistakes.ToString(), cardView.Weighting.ToString() });
			item.Tag = cardView;
			AddAlternativeForms(cardView, item);
			return item;
		}

		/// <summary>
		/// Cards without a deck get no extra sub-items. Otherwise one sub-item is added per tagged
		/// column, in column order, with an empty string when the deck has no definition of that
		/// name or the card has no form for it, so that sub-item positions stay aligned with
		/// columns.
		/// </summary>
		private void AddAlternativeForms(ICardView cardView, ListViewItem item)
		{
			if (cardView.Card.Deck != null)
			{
				AddAlternativeFormColumns(cardView);
				foreach (ColumnHeader column in cardList.Columns)
				{
					if (column.Tag != null)
					{
						var alternativeFormName = (string)column.Tag;
						var alternativeFormDefinition =
							cardView.Card.Deck.AlternativeFormDefinitions
							.FirstOrDefault(altFormDefinition => altFormDefinition.Name == alternativeFormName);
						if ((alternativeFormDefinition != null) && cardView.Card.AlternativeForms.ContainsKey(alternativeFormDefinition))
						{
							item.SubItems.Add(cardView.Card.AlternativeForms[alternativeFormDefinition]);
						}
						else
						{
							item.SubItems.Add(string.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only tagged columns can match, because the six fixed columns have a null Tag. A name
		/// already present as a column is not added again, so decks that share form names share
		/// columns.
		/// </summary>
		private void AddAlternativeFormColumns(ICardView cardView)
		{
			foreach (var alternativeFormDefinition in cardView.Card.Deck.AlternativeFormDefinitions)
			{
				ColumnHeader column = null;
				foreach (ColumnHeader listColumn in cardList.Columns)
				{
					if ((string)listColumn.Tag == alternativeFormDefinition.Name)
					{
						column = listColumn;
						break;
					}
				}
				if (column == null)
				{
					column = new ColumnHeader();
					column.Text = alternativeFormDefinition.Name;
					column.Tag = alternativeFormDefinition.Name;
					cardList.Columns.Add(column);
				}
			}
		}

		/// <summary>
		/// The alternative-form columns from the previous set are removed first. The loop advances
		/// i only when it keeps a column, because RemoveAt shifts the later columns down. A null
		/// argument leaves the list empty. The search state and the selection mirror are reset
		/// afterwards, and the counter is rewritten, for example to "0 of 12 card(s) selected".
		/// </summary>
		public void SetCardViews(IEnumerable<ICardView> cardViews)
		{
			using (var waitCursor = new WaitCursor(this))
			{
				this.cardViews.Clear();
				for (var i = 0; i < cardList.Columns.Count; )
				{
					if (cardList.Columns[i].Tag != null)
					{
						cardList.Columns.RemoveAt(i);
					}
					else
					{
						++i;
					}
				}
				cardList.BeginUpdate();
				try
				{
					// Rows are built before AddRange. Each row gets sub-items only for the tagged
					// columns that exist at the moment it is built, since later cards can still
					// add columns.
					cardList.Items.Clear();
					if (cardViews != null)
					{
						var items = new List<ListViewItem>();
						var index = 0;
						foreach (var cardView in cardViews)
						{
							items.Add(GetCardViewItem(cardView, index));
							this.cardViews.Add(cardView);
							++index;
						}
						cardList.Items.AddRange(items.ToArray());
					}
				}
				finally
				{
					cardList.EndUpdate();
				}
				ClearSearch();
				selectedCardViews.Clear();
				cardsSelected.Text = string.Format("{0} of {1} card(s) selected", selectedCardViews.Count, CardViews.Count);
			}
		}

		public event EventHandler CardViewSelectionChanged;

		/// <summary>
		/// The selected 1-based index texts become sorted 0-based positions, and each gap becomes
		/// an exclusion. For example, positions 2, 3, 5, 6 and 9 give start 2, last 9 and
		/// exclusions (4,4) and (7,8). An empty selection gives start -1 and last -1 with no
		/// exclusions.
		/// </summary>
		public CardRange GetCardRange()
		{
			var indices = new List<int>();
			foreach (ListViewItem item in cardList.SelectedItems)
			{
				indices.Add(Convert.ToInt32(item.Text) - 1);
			}
			indices.Sort((x, y) => x.CompareTo(y));
			var startIndex = -1;
			var lastIndex = -1;
			var exclusions = new List<CardRange.Exclusion>();
			foreach (var index in indices)
			{
				if (startIndex == -1)
				{
					startIndex = index;
				}
				else if (lastIndex != index - 1)
				{
					exclusions.Add(new CardRange.Exclusion(lastIndex + 1, index - 1));
				}
				lastIndex = index;
			}
			return new CardRange(startIndex, lastIndex, exclusions);
		}

		public void SetCardRange(CardRange cardRange)
		{
			cardList.SelectedIndices.Clear();
			// Sorts by the index column, the original order, so the returned indices are positions
			// in Items.
			cardList.ListViewItemSorter = new CardComparer(CardComparer.CompareField.Index, false);
			foreach (var index in cardRange.GetCardIndices())
			{
				cardList.Items[index].Selected = true;
			}
		}

		/// <summary>
		/// An all-whitespace query disables the search button. Any edit drops the previous matches,
		/// so previous and next cannot point at stale results.
		/// </summary>
		private void searchText_TextChanged(object sender, EventArgs e)
		{
			search.Enabled = searchText.Text.Trim() != string.Empty;
			previous.Enabled = false;
			next.Enabled = false;
			foundItems.Clear();
		}

		/// <summary>
		/// Sub-item positions are cast to CompareField. Index, Frequency, Mistakes and Weighting
		/// are skipped, while Word and Explanation (the translation) are searched. Positions 6 and
		/// above match no case, so alternative-form columns are searched too. The comparison
		/// ignores case.
		/// </summary>
		private bool ContainsText(ListViewItem item, string text)
		{
			for (var i = 0; i < item.SubItems.Count; ++i)
			{
				switch ((CardComparer.CompareField)i)
				{
					case CardComparer.CompareField.Index:
						continue;
					case CardComparer.CompareField.Word:
					case CardComparer.CompareField.Explanation:
						break;
					case CardComparer.CompareField.Frequency:
					case CardComparer.CompareField.Mistakes:
					case CardComparer.CompareField.Weighting:
						continue;
				}
				if (item.SubItems[i].Text.ToLower().Contains(text.ToLower()))
				{
					return true;
				}
			}
			return false;
		}

		private void search_Click(object sender, EventArgs e)
		{
			// Find the new items
			ClearSearch();
			var searchString = searchText.Text.ToLower().Trim();
			foreach (ListViewItem item in cardList.Items)
			{
				if (ContainsText(item, searchString))
				{
					// State image 0 is the single image in stateImages and marks a match; -1
					// removes the mark.
					item.StateImageIndex = 0;
					foundItems.Add(item);
				}
				else
				{
					item.StateImageIndex = -1;
				}
			}
			if (foundItems.Count > 0)
			{
				previous.Enabled = true;
				next.Enabled = true;
				foundIndex = 0;
				foundItems[0].EnsureVisible();
			}
		}

		/// <summary>
		/// Keeps selectedCardViews in step with the list, and the Contains check keeps out
		/// duplicates. The large view follows the focused row rather than the changed item. The
		/// event is raised once for every item whose selection changes, so bulk selections raise it
		/// many times.
		/// </summary>
		private void cardList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			var cardView = (ICardView)e.Item.Tag;
			if (e.IsSelected)
			{
				if (!selectedCardViews.Contains(cardView))
				{
					selectedCardViews.Add(cardView);
				}
			}
			else
			{
				var index = selectedCardViews.IndexOf(cardView);
				if (index > -1)
				{
					selectedCardViews.RemoveAt(index);
				}
			}
			cardsSelected.Text = string.Format("{0} of {1} card(s) selected", selectedCardViews.Count, CardViews.Count);

			if (FocusedCardView != null)
			{
				cardLarge.Text = FocusedCardView.Card.Word;
				cardTranslation.Text = FocusedCardView.Card.Translation;
			}
			else
			{
				cardLarge.Text = string.Empty;
				cardTranslation.Text = string.Empty;
			}

			OnCardViewSelectionChanged(this, new EventArgs());
		}

		protected virtual void OnCardViewSelectionChanged(object sender, EventArgs eventArgs)
		{
			if (CardViewSelectionChanged != null)
			{
				CardViewSelectionChanged(sender, eventArgs);
			}
		}

		/// <summary>
		/// Clicking the column that is already sorted flips the direction, and any other column
		/// sorts ascending. For example, clicking Word twice sorts A to Z, then Z to A.
		/// Alternative-form columns match no case and leave the current sorter in place. The cast
		/// relies on CardComparer being the only sorter that this control assigns.
		/// </summary>
		private void cardList_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			var descending = false;
			if (cardList.ListViewItemSorter != null)
			{
				var oldCardComparer = (CardComparer)cardList.ListViewItemSorter;
				descending = (e.Column == (int)oldCardComparer.Field) ? (!oldCardComparer.Descending) : false;
			}
			switch (e.Column)
			{
				case (int)CardComparer.CompareField.Index: cardList.ListViewItemSorter = new CardComparer(CardComparer.CompareField.Index, descending); break;
				case (int)CardComparer.CompareField.Word: cardList.ListViewItemSorter = new CardComparer(CardComparer.CompareField.Word, descending); break;
				case (int)CardComparer.CompareField.Frequency: cardList.ListViewItemSorter = new CardComparer(CardComparer.CompareField.Frequency, descending); break;
				case (int)CardComparer.CompareField.Explanation: cardList.ListViewItemSorter = new CardComparer(CardComparer.CompareField.Explanation, descending); break;
				case (int)CardComparer.CompareField.Mistakes: cardList.ListViewItemSorter = new CardComparer(CardComparer.CompareField.Mistakes, descending); break;
				case (int)CardComparer.CompareField.Weighting: cardList.ListViewItemSorter = new CardComparer(CardComparer.CompareField.Weighting, descending); break;
			}
		}

		/// <summary>
		/// Enter then runs the search, but only when the parent form has not already chosen an
		/// accept button.
		/// </summary>
		private void CardSearchList_Load(object sender, EventArgs e)
		{
			if (ParentForm != null)
			{
				if (ParentForm.AcceptButton == null)
				{
					ParentForm.AcceptButton = search;
				}
			}
		}

		/// <summary>
		/// Next and previous are enabled only after a search that found something, so foundItems is
		/// not empty here. Both wrap around: with 3 matches, next from position 2 goes to 0, and
		/// previous from 0 goes to 2.
		/// </summary>
		private void next_Click(object sender, EventArgs e)
		{
			foundIndex++;
			if (foundIndex >= foundItems.Count)
			{
				foundIndex = 0;
			}
			foundItems[foundIndex].EnsureVisible();
		}

		private void previous_Click(object sender, EventArgs e)
		{
			foundIndex--;
			if (foundIndex < 0)
			{
				foundIndex = foundItems.Count - 1;
			}
			foundItems[foundIndex].EnsureVisible();
		}

		/// <summary>
		/// Each row whose state changes passes through cardList_ItemSelectionChanged, which updates
		/// the selection mirror and raises the event.
		/// </summary>
		private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in cardList.Items)
			{
				item.Selected = true;
			}
		}

		private void invertSelectionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in cardList.Items)
			{
				item.Selected = !item.Selected;
			}
		}

		private void deselectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			cardList.SelectedItems.Clear();
		}

		private void expandContractLargeView_Click(object sender, EventArgs e)
		{
			ShowLargeView = !ShowLargeView;
		}

		/// <summary>
		/// CheckOnClick has already flipped Checked when Click runs, so the handler reads the new
		/// state. The setter can force it back off when the feature is disabled.
		/// </summary>
		private void searchToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ShowSearch = searchToolStripMenuItem.Checked;
		}

		private void largeViewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ShowLargeView = largeViewToolStripMenuItem.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The six fixed columns are added in the same order as CompareField, and the code that
		/// casts column or sub-item positions to that enum depends on this order. The fixed columns
		/// carry no Tag, which is what tells them apart from the alternative-form columns.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			var resources = new ComponentResourceManager(typeof(CardSearchList));
			this.cardList = new ListView();
			this.index = new ColumnHeader();
			this.word = new ColumnHeader();
			this.frequency = new ColumnHeader();
			this.translation = new ColumnHeader();
			this.mistakes = new ColumnHeader();
			this.weighting = new ColumnHeader();
			this.contextMenuStrip = new ContextMenuStrip(this.components);
			this.selectAllToolStripMenuItem = new ToolStripMenuItem();
			this.invertSelectionToolStripMenuItem = new ToolStripMenuItem();
			this.deselectToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.searchToolStripMenuItem = new ToolStripMenuItem();
			this.largeViewToolStripMenuItem = new ToolStripMenuItem();
			this.stateImages = new ImageList(this.components);
			this.searchText = new TextBox();
			this.search = new Button();
			this.cardsSelected = new Label();
			this.previous = new Button();
			this.next = new Button();
			this.largeViewLayoutPanel = new TableLayoutPanel();
			this.cardTranslation = new TextBox();
			this.cardLarge = new TextBox();
			this.expandContractLargeView = new Button();
			this.mainTableLayoutPanel = new TableLayoutPanel();
			this.searchPanel = new Panel();
			this.listPanel = new Panel();
			this.contextMenuStrip.SuspendLayout();
			this.largeViewLayoutPanel.SuspendLayout();
			this.mainTableLayoutPanel.SuspendLayout();
			this.searchPanel.SuspendLayout();
			this.listPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// cardList
			// 
			this.cardList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.cardList.Columns.AddRange(new ColumnHeader[] { this.index, this.word, this.frequency, this.translation, this.mistakes, this.weighting });
			this.cardList.ContextMenuStrip = this.contextMenuStrip;
			this.cardList.Font = new Font("Microsoft YaHei", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			this.cardList.FullRowSelect = true;
			this.cardList.GridLines = true;
			this.cardList.HideSelection = false;
			this.cardList.Location = new Point(3, 3);
			this.cardList.Name = "cardList";
			this.cardList.Size = new Size(356, 194);
			this.cardList.StateImageList = this.stateImages;
			this.cardList.TabIndex = 0;
			this.cardList.UseCompatibleStateImageBehavior = false;
			this.cardList.View = View.Details;
			this.cardList.ColumnClick += new ColumnClickEventHandler(this.cardList_ColumnClick);
			this.cardList.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.cardList_ItemSelectionChanged);
			// 
			// index
			// 
			this.index.Text = "Index";
			// 
			// word
			// 
			this.word.Text = "Word";
			this.word.Width = 70;
			// 
			// frequency
			// 
			this.frequency.Text = "Frequency";
			// 
			// translation
			// 
			this.translation.Text = "Translation";
			this.translation.Width = 350;
			// 
			// mistakes
			// 
			this.mistakes.Text = "Mistakes";
			// 
			// weighting
			// 
			this.weighting.Text = "Weighting";
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new ToolStripItem[] { this.selectAllToolStripMenuItem, this.invertSelectionToolStripMenuItem, this.deselectToolStripMenuItem, this.toolStripSeparator1, this.searchToolStripMenuItem, this.largeViewToolStripMenuItem });
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new Size(193, 120);
			// 
			// selectAllToolStripMenuItem
			// 
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			this.selectAllToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
			this.selectAllToolStripMenuItem.Size = new Size(192, 22);
			this.selectAllToolStripMenuItem.Text = "Select All";
			this.selectAllToolStripMenuItem.Click += new EventHandler(this.selectAllToolStripMenuItem_Click);
			// 
			// invertSelectionToolStripMenuItem
			// 
			this.invertSelectionToolStripMenuItem.Name = "invertSelectionToolStripMenuItem";
			this.invertSelectionToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.I;
			this.invertSelectionToolStripMenuItem.Size = new Size(192, 22);
			this.invertSelectionToolStripMenuItem.Text = "Invert Selection";
			this.invertSelectionToolStripMenuItem.Click += new EventHandler(this.invertSelectionToolStripMenuItem_Click);
			// 
			// deselectToolStripMenuItem
			// 
			this.deselectToolStripMenuItem.Name = "deselectToolStripMenuItem";
			this.deselectToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.D;
			this.deselectToolStripMenuItem.Size = new Size(192, 22);
			this.deselectToolStripMenuItem.Text = "Deselect";
			this.deselectToolStripMenuItem.Click += new EventHandler(this.deselectToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(189, 6);
			// 
			// searchToolStripMenuItem
			// 
			this.searchToolStripMenuItem.Checked = true;
			this.searchToolStripMenuItem.CheckOnClick = true;
			this.searchToolStripMenuItem.CheckState = CheckState.Checked;
			this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
			this.searchToolStripMenuItem.Size = new Size(192, 22);
			this.searchToolStripMenuItem.Text = "Search";
			this.searchToolStripMenuItem.Click += new EventHandler(this.searchToolStripMenuItem_Click);
			// 
			// largeViewToolStripMenuItem
			// 
			this.largeViewToolStripMenuItem.Checked = true;
			this.largeViewToolStripMenuItem.CheckOnClick = true;
			this.largeViewToolStripMenuItem.CheckState = CheckState.Checked;
			this.largeViewToolStripMenuItem.Name = "largeViewToolStripMenuItem";
			this.largeViewToolStripMenuItem.Size = new Size(192, 22);
			this.largeViewToolStripMenuItem.Text = "Large View";
			this.largeViewToolStripMenuItem.Click += new EventHandler(this.largeViewToolStripMenuItem_Click);
			// 
			// stateImages
			// 
			this.stateImages.ImageStream = (ImageListStreamer)resources.GetObject("stateImages.ImageStream");
			this.stateImages.TransparentColor = Color.Transparent;
			this.stateImages.Images.SetKeyName(0, "Arrow.png");
			// 
			// searchText
			// 
			this.searchText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.searchText.Location = new Point(3, 3);
			this.searchText.Name = "searchText";
			this.searchText.Size = new Size(217, 20);
			this.searchText.TabIndex = 0;
			this.searchText.TextChanged += new EventHandler(this.searchText_TextChanged);
			// 
			// search
			// 
			this.search.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.search.Enabled = false;
			this.search.Location = new Point(226, 1);
			this.search.Name = "search";
			this.search.Size = new Size(75, 23);
			this.search.TabIndex = 1;
			this.search.Text = "Search";
			this.search.UseVisualStyleBackColor = true;
			this.search.Click += new EventHandler(this.search_Click);
			// 
			// cardsSelected
			// 
			this.cardsSelected.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.cardsSelected.Location = new Point(37, 200);
			this.cardsSelected.Name = "cardsSelected";
			this.cardsSelected.Size = new Size(322, 19);
			this.cardsSelected.TabIndex = 2;
			this.cardsSelected.Text = "0 of 0 card(s) selected";
			this.cardsSelected.TextAlign = ContentAlignment.TopRight;
			// 
			// previous
			// 
			this.previous.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.previous.Enabled = false;
			this.previous.Location = new Point(307, 1);
			this.previous.Name = "previous";
			this.previous.Size = new Size(23, 23);
			this.previous.TabIndex = 2;
			this.previous.Text = "<";
			this.previous.UseVisualStyleBackColor = true;
			this.previous.Click += new EventHandler(this.previous_Click);
			// 
			// next
			// 
			this.next.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.next.Enabled = false;
			this.next.Location = new Point(336, 1);
			this.next.Name = "next";
			this.next.Size = new Size(23, 23);
			this.next.TabIndex = 3;
			this.next.Text = ">";
			this.next.UseVisualStyleBackColor = true;
			this.next.Click += new EventHandler(this.next_Click);
			// 
			// largeViewLayoutPanel
			// 
			this.largeViewLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.largeViewLayoutPanel.ColumnCount = 2;
			this.largeViewLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.largeViewLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.largeViewLayoutPanel.Controls.Add(this.cardTranslation, 1, 0);
			this.largeViewLayoutPanel.Controls.Add(this.cardLarge, 0, 0);
			this.largeViewLayoutPanel.Location = new Point(3, 267);
			this.largeViewLayoutPanel.Name = "largeViewLayoutPanel";
			this.largeViewLayoutPanel.RowCount = 1;
			this.largeViewLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.largeViewLayoutPanel.Size = new Size(362, 104);
			this.largeViewLayoutPanel.TabIndex = 6;
			// 
			// cardTranslation
			// 
			this.cardTranslation.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.cardTranslation.Font = new Font("Microsoft YaHei", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			this.cardTranslation.Location = new Point(184, 4);
			this.cardTranslation.Multiline = true;
			this.cardTranslation.Name = "cardTranslation";
			this.cardTranslation.ReadOnly = true;
			this.cardTranslation.Size = new Size(175, 97);
			this.cardTranslation.TabIndex = 1;
			// 
			// cardLarge
			// 
			this.cardLarge.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.cardLarge.Font = new Font("MingLiU_HKSCS-ExtB", 56.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			this.cardLarge.Location = new Point(3, 3);
			this.cardLarge.Name = "cardLarge";
			this.cardLarge.ReadOnly = true;
			this.cardLarge.Size = new Size(175, 97);
			this.cardLarge.TabIndex = 0;
			// 
			// expandContractLargeView
			// 
			this.expandContractLargeView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.expandContractLargeView.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			this.expandContractLargeView.Location = new Point(3, 203);
			this.expandContractLargeView.Name = "expandContractLargeView";
			this.expandContractLargeView.Size = new Size(83, 22);
			this.expandContractLargeView.TabIndex = 1;
			this.expandContractLargeView.Text = ContractLargeViewText;
			this.expandContractLargeView.UseVisualStyleBackColor = true;
			this.expandContractLargeView.Click += new EventHandler(this.expandContractLargeView_Click);
			// 
			// mainTableLayoutPanel
			// 
			this.mainTableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mainTableLayoutPanel.ColumnCount = 1;
			this.mainTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.mainTableLayoutPanel.Controls.Add(this.searchPanel, 0, 0);
			this.mainTableLayoutPanel.Controls.Add(this.listPanel, 0, 1);
			this.mainTableLayoutPanel.Controls.Add(this.largeViewLayoutPanel, 0, 2);
			this.mainTableLayoutPanel.Location = new Point(6, 3);
			this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
			this.mainTableLayoutPanel.RowCount = 3;
			this.mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 33f));
			this.mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.mainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 110f));
			this.mainTableLayoutPanel.Size = new Size(368, 374);
			this.mainTableLayoutPanel.TabIndex = 8;
			// 
			// searchPanel
			// 
			this.searchPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.searchPanel.Controls.Add(this.searchText);
			this.searchPanel.Controls.Add(this.search);
			this.searchPanel.Controls.Add(this.previous);
			this.searchPanel.Controls.Add(this.next);
			this.searchPanel.Location = new Point(3, 3);
			this.searchPanel.Name = "searchPanel";
			this.searchPanel.Size = new Size(362, 27);
			this.searchPanel.TabIndex = 0;
			// 
			// listPanel
			// 
			this.listPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listPanel.Controls.Add(this.expandContractLargeView);
			this.listPanel.Controls.Add(this.cardList);
			this.listPanel.Controls.Add(this.cardsSelected);
			this.listPanel.Location = new Point(3, 36);
			this.listPanel.Name = "listPanel";
			this.listPanel.Size = new Size(362, 225);
			this.listPanel.TabIndex = 1;
			// 
			// CardSearchList
			// 
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.mainTableLayoutPanel);
			this.Name = "CardSearchList";
			this.Size = new Size(380, 380);
			this.Load += new EventHandler(this.CardSearchList_Load);
			this.contextMenuStrip.ResumeLayout(false);
			this.largeViewLayoutPanel.ResumeLayout(false);
			this.largeViewLayoutPanel.PerformLayout();
			this.mainTableLayoutPanel.ResumeLayout(false);
			this.searchPanel.ResumeLayout(false);
			this.searchPanel.PerformLayout();
			this.listPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Sorts list rows by one field, read from the row's Tag card view, except for Index, which
		/// parses the row's own 1-based text.
		/// </summary>
		private class CardComparer : System.Collections.IComparer
		{
			/// <summary>
			/// The numeric values are the positions of the fixed columns: Index is 0 and Weighting
			/// is 5.
			/// </summary>
			public enum CompareField
			{
				Index, Word, Frequency, Explanation, Mistakes, Weighting
			}

			public readonly CompareField Field;
			public readonly bool Descending;

			public CardComparer(CompareField field, bool descending)
			{
				Field = field;
				Descending = descending;
			}

			public int Compare(object x, object y)
			{
				var itemX = (ListViewItem)x;
				var itemY = (ListViewItem)y;
				var cardViewX = (ICardView)itemX.Tag;
				var cardViewY = (ICardView)itemY.Tag;
				var compareValue = 0;
				switch (Field)
				{
					case CompareField.Index:
						compareValue = Convert.ToInt32(itemX.Text).CompareTo(Convert.ToInt32(itemY.Text));
						break;
					case CompareField.Word:
						compareValue = cardViewX.Card.Word.CompareTo(cardViewY.Card.Word);
						break;
					case CompareField.Frequency:
						compareValue = cardViewX.Card.Frequency.CompareTo(cardViewY.Card.Frequency);
						break;
					case CompareField.Explanation:
						compareValue = cardViewX.Card.Translation.CompareTo(cardViewY.Card.Translation);
						break;
					case CompareField.Mistakes:
						// With Nullable.Compare, a missing value orders before any value.
						compareValue = Nullable.Compare(cardViewX.Mistakes, cardViewY.Mistakes);
						break;
					case CompareField.Weighting:
						compareValue = cardViewX.Weighting.CompareTo(cardViewY.Weighting);
						break;
				}
				// The descending branch negates the ascending result: -3 becomes 3, 2 becomes -2,
				// and 0 stays 0.
				if (Descending)
				{
					if (compareValue < 0)
					{
						return Math.Abs(compareValue);
					}
					else
					{
						return compareValue * -1;
					}
				}
				else
				{
					return compareValue;
				}
			}
		}
	}
}
