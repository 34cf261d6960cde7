/*
 * A card list control: it shows cards in a sortable grid, marks cards that match a text search and
 * steps through those matches, can filter the list down to matches, and lets the user tick cards
 * to select them. SetCardViews loads the cards and resets all search state. search_Click marks and
 * counts matches. The OnlyShowSearchResults callback puts a filter on the collection's default
 * view, and that filtered view is also what sorting, navigation and the select-all count work
 * against. The selectedCardViews set is updated next to each card's IsSelected flag by the
 * checkbox, filter, search and range code, and CheckSelectAll derives the header checkbox state
 * from it. GetCardRange and SetCardRange turn the selection into a start/end range with excluded
 * gaps, and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using IxdaLix.WPF;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using DataTemplate = System.Windows.DataTemplate;
using Mouse = System.Windows.Input.Mouse;
using UserControl = System.Windows.Controls.UserControl;

namespace LanguageCards.UI
{
    public partial class CardSearchList2 : UserControl
    {
        /// <summary>
        /// Fixed widths that the select and search-result columns are snapped back to whenever the
        /// user drags their header grippers (see Thumb_DragDelta).
        /// </summary>
        private const double SelectColumnWidth = 25;
        private const double SearchResultColumnWidth = 32;

        /// <summary>
        /// String format.
        /// </summary>
        private const string CardsFoundLabel = "{0} card(s) found.";
        
        /// <summary>
        /// Shown by UpdateFilterButton when the filter is on but no search has been run yet.
        /// </summary>
        private const string OnlyShowSearchResultsLabel = "Showing only search results";
        
        /// <summary>
        /// The filter button tooltips describe what a click will do next, so the one shown is the
        /// opposite of the current mode.
        /// </summary>
        private const string OnlyShowSearchResultsToolTip = "Click to show only search results";
        
        private const string ShowAllCardsLabel = "Showing all cards";

        private const string ShowAllCardsToolTip = "Click to show all cards";
        
        /// <summary>
        /// Defaults: search box shown, large view shown, filter off. Each change callback updates
        /// visibility and the matching expander's style and tooltip.
        /// </summary>
        public static readonly DependencyProperty ShowSearchBoxProperty = DependencyProperty.Register("ShowSearchBox", typeof(bool), typeof(CardSearchList2), new UIPropertyMetadata(true, ShowSearchBoxPropertyChanged));

        public static readonly DependencyProperty ShowLargeViewProperty = DependencyProperty.Register("ShowLargeView", typeof(bool), typeof(CardSearchList2), new UIPropertyMetadata(true, ShowLargeViewPropertyChanged));

        public static readonly DependencyProperty OnlyShowSearchResultsProperty = DependencyProperty.Register("OnlyShowSearchResults", typeof(bool), typeof(CardSearchList2), new UIPropertyMetadata(false, OnlyShowSearchResultsPropertyChanged));
    
        /// <summary>
        /// Maps each column created at runtime for an alternative form to its definition name. It
        /// is used both to remove those columns and to find the sort key when one of their headers
        /// is clicked.
        /// </summary>
        private readonly Dictionary<GridViewColumn, string> alternativeFormColumns = new Dictionary<GridViewColumn, string>();
        
        /// <summary>
        /// Installed as the default view's CustomSort in the constructor. Sort changes its fields
        /// and then refreshes the view.
        /// </summary>
        private readonly DisplayCardViewComparer sort = new DisplayCardViewComparer();
        
        /// <summary>
        /// Cards currently ticked. Its count is compared with the filtered view's count to set the
        /// select-all checkbox. Being a set, adding the same card twice (from code and again from a
        /// Checked handler) leaves one entry.
        /// </summary>
        private readonly HashSet<DisplayCardView> selectedCardViews = new HashSet<DisplayCardView>();

        /// <summary>
        /// The match that previous/next navigation starts from. It is null when the selected row is
        /// not a match.
        /// </summary>
        private DisplayCardView currentSearchResult;

        /// <summary>
        /// Number of matches from the last search, or 0 before any search.
        /// </summary>
        private int searchResultCount;
        
        /// <summary>
        /// Set by search_Click and cleared by SetCardViews. It switches the count label to "n
        /// card(s) found." and enables sorting by the search-result column.
        /// </summary>
        private bool searched;

        /// <summary>
        /// Starts true because the select column is present at index 0 in the grid as loaded. It
        /// must match whether that column is currently in the grid.
        /// </summary>
        private bool allowMultiSelect = true;
        
        /// <summary>
        /// Column references are kept so a column can be removed and later reinserted at its proper
        /// place. The objects stay valid while detached from the grid.
        /// </summary>
        private GridViewColumn selectColumn;
        
        private GridViewColumn searchResultColumn;
        
        private GridViewColumn indexColumn;
        
        private GridViewColumn frequencyColumn;
        
        private GridViewColumn wordColumn;

        private GridViewColumn translationColumn;

        private GridViewColumn mistakesColumn;

        private GridViewColumn weightingColumn;

        /// <summary>
        /// True to suspend the automatic select all check.
        /// </summary>
        private bool suspendCheckSelectAll;

        /// <summary>
        /// Builds the control in a required order. The XAML must load before StoreColumns reads its
        /// columns, and the sort must be set on the default view before rows are shown. The filter
        /// label and the no-results panel are then brought in line with the initial property
        /// values.
        /// </summary>
        public CardSearchList2()
        {
            InitializeComponent();
            StoreColumns();
            cardViewDisplay.CardFonts.BindTo(CardFonts, BindingMode.OneWay);
            ListCollectionView defaultView = (ListCollectionView)CollectionViewSource.GetDefaultView(CardViews);
            defaultView.CustomSort = sort;
            // Passing true as handledEventsToo means Thumb_DragDelta still runs when the column
            // header has already handled the drag.
            cardsList.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            UpdateFilterButton();
            UpdateNoSearchResultsPanel();
        }

        /// <summary>
        /// Depends on the column order declared in XAML: select, search result, index, frequency,
        /// word, translation, mistakes, weighting. It must run before any column is removed,
        /// because removals shift the indexes.
        /// </summary>
        private void StoreColumns()
        {
            GridViewColumnCollection columns = CardsGridView.Columns;
            selectColumn = columns[0];
            searchResultColumn = columns[1];
            indexColumn = columns[2];
            frequencyColumn = columns[3];
            wordColumn = columns[4];
            translationColumn = columns[5];
            mistakesColumn = columns[6];
            weightingColumn = columns[7];
        }

        /// <summary>
        /// The card collection lives in the control's resources. Its default collection view
        /// carries the sort and the search-result filter.
        /// </summary>
        private DisplayCardViewCollection CardViews => (DisplayCardViewCollection) Resources["cardViews"];

        public CardFonts CardFonts => (CardFonts) Resources["cardFonts"];

        private GridView CardsGridView => (GridView) cardsList.View;

        /// <summary>
        /// Setting a match scrolls it into view and selects it. Selecting raises
        /// cardsList_SelectionChanged, which sets this property again with the same card. That
        /// second set changes no selection, so no further event follows.
        /// </summary>
        private DisplayCardView CurrentSearchResult
        {
            get => currentSearchResult;
            set
            {
                if (value != null)
                {
                    cardsList.ScrollIntoView(value);
                    cardsList.SelectedItem = value;
                }

                currentSearchResult = value;
            }
        }

        /// <summary>
        /// Hiding the expander also closes the search box, so no hidden toggle leaves a visible
        /// panel. Enabling again shows the expander but does not reopen the box.
        /// </summary>
        public bool EnableSearchBox
        {
            get => searchBoxExpander.Visibility == Visibility.Visible;
            set
            {
                if (value)
                {
                    searchBoxExpander.Visibility = Visibility.Visible;
                }
                else
                {
                    searchBoxExpander.Visibility = Visibility.Collapsed;
                    ShowSearchBox = false;
                }
            }
        }

        /// <summary>
        /// Works the same way as EnableSearchBox: disabling hides the expander and closes the large
        /// view, and enabling does not reopen it.
        /// </summary>
        public bool EnableLargeView
        {
            get => largeViewExpander.Visibility == Visibility.Visible;
            set
            {
                if (value)
                {
                    largeViewExpander.Visibility = Visibility.Visible;
                }
                else
                {
                    largeViewExpander.Visibility = Visibility.Collapsed;
                    ShowLargeView = false;
                }
            }
        }

        /// <summary>
        /// Adds or removes the select column at position 0, so it assumes that column is first
        /// whenever it is shown. The equality check stops the column from being inserted twice.
        /// </summary>
        public bool AllowMultiSelect
        {
            get => allowMultiSelect;
            set
            {
                if (value != allowMultiSelect)
                {
                    allowMultiSelect = value;

                    if (allowMultiSelect)
                    {
                        ((GridView)cardsList.View).Columns.Insert(0, selectColumn);
                    }
                    else
                    {
                        ((GridView)cardsList.View).Columns.RemoveAt(0);
                    }

                    UpdateSelectedText();
                }
            }
        }

        /// <summary>
        /// The presence of the mistakes column is the stored state. Both columns go in at
        /// translation's index + 1: weighting first, then mistakes pushes it right. For example,
        /// with translation at 5 the result is mistakes at 6 and weighting at 7. Setting the
        /// current value again does nothing.
        /// </summary>
        public bool ShowGameplayStatistics
        {
            get => CardsGridView.Columns.Contains(mistakesColumn);
            set
            {
                if (!ShowGameplayStatistics && value)
                {
                    int position = CardsGridView.Columns.IndexOf(translationColumn) + 1;
                    CardsGridView.Columns.Insert(position, weightingColumn);
                    CardsGridView.Columns.Insert(position, mistakesColumn);
                }
                else if (ShowGameplayStatistics && !value)
                {
                    CardsGridView.Columns.Remove(weightingColumn);
                    CardsGridView.Columns.Remove(mistakesColumn);
                }
            }
        }

        public bool ShowSearchBox
        {
            get => (bool) GetValue(ShowSearchBoxProperty);
            set => SetValue(ShowSearchBoxProperty, value);
        }
    
        /// <summary>
        /// Shows or collapses the search panel. The expander points up while the panel is open and
        /// down while it is closed.
        /// </summary>
        private static void ShowSearchBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CardSearchList2 cardSearchList = (CardSearchList2) d;
            bool showSearchBox = (bool) e.NewValue;

            if (showSearchBox)
            {
                cardSearchList.searchPanel.Visibility = Visibility.Visible;
                cardSearchList.expandCollapseSearch.Style = (Style) cardSearchList.Resources["upExpanderStyle"];
                cardSearchList.expandCollapseSearch.ToolTip = "Hide search box";
            }
            else
            {
                cardSearchList.searchPanel.Visibility = Visibility.Collapsed;
                cardSearchList.expandCollapseSearch.Style = (Style) cardSearchList.Resources["downExpanderStyle"];
                cardSearchList.expandCollapseSearch.ToolTip = "Show search box";
            }
        }

        public bool ShowLargeView
        {
            get => (bool) GetValue(ShowLargeViewProperty);
            set => SetValue(ShowLargeViewProperty, value);
        }
    
        /// <summary>
        /// Same pattern for the large card view, but with the styles swapped: down while it is
        /// shown and up while it is hidden.
        /// </summary>
        private static void ShowLargeViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CardSearchList2 cardSearchList = (CardSearchList2) d;
            bool showLargeView = (bool) e.NewValue;

            if (showLargeView)
            {
                cardSearchList.cardViewDisplay.Visibility = Visibility.Visible;
                cardSearchList.expandCollapseLargeView.Style = (Style) cardSearchList.Resources["downExpanderStyle"];
                cardSearchList.expandCollapseLargeView.ToolTip = "Hide large view";
            }
            else
            {
                cardSearchList.cardViewDisplay.Visibility = Visibility.Collapsed;
                cardSearchList.expandCollapseLargeView.Style = (Style) cardSearchList.Resources["upExpanderStyle"];
                cardSearchList.expandCollapseLargeView.ToolTip = "Show large view";
            }
        }

        public bool OnlyShowSearchResults
        {
            get => (bool) GetValue(OnlyShowSearchResultsProperty);
            set => SetValue(OnlyShowSearchResultsProperty, value);
        }
    
        /// <summary>
        /// Applies or clears a filter on the default view that keeps only cards marked as search
        /// results. Turning the filter on also unticks cards it hides, so selectedCardViews counts
        /// only visible cards and CheckSelectAll's comparison with the view count stays valid.
        /// Turning the filter off does not tick those cards again. Afterwards the header checkbox,
        /// labels and no-results panel are updated, and the list moves to its first visible row.
        /// </summary>
        private static void OnlyShowSearchResultsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CardSearchList2 cardSearchList = (CardSearchList2) d;
            bool onlyShowSearchResults = (bool) e.NewValue;
            ListCollectionView defaultView = (ListCollectionView)CollectionViewSource.GetDefaultView(cardSearchList.CardViews);
            if (onlyShowSearchResults)
            {
                defaultView.Filter = delegate(object obj)
                {
                    return obj != null && ((DisplayCardView) obj).IsSearchResult;
                };

                // Deselect all cards not shown.
                foreach (DisplayCardView cardView in cardSearchList.CardViews)
                {
                    if (cardView.IsSelected && !cardView.IsSearchResult)
                    {
                        cardSearchList.selectedCardViews.Remove(cardView);
                        cardView.IsSelected = false;
                    }
                }

                cardSearchList.UpdateSelectedText();
            }
            else
            {
                defaultView.Filter = null;
            }

            cardSearchList.CheckSelectAll();
            cardSearchList.UpdateFilterButton();

            // Count here is the filtered count. When nothing passes the filter, the move and
            // scroll are skipped.
            if (defaultView.Count > 0)
            {
                defaultView.MoveCurrentToFirst();
                cardSearchList.cardsList.ScrollIntoView(defaultView.CurrentItem);
            }

            cardSearchList.UpdateNoSearchResultsPanel();
        }

        /// <summary>
        /// After a search, the label shows the match count whatever the filter mode is. Before a
        /// search, it describes the mode. The cross image is hidden while filtering.
        /// </summary>
        private void UpdateFilterButton()
        {
            if (searched)
            {
                cardsFoundLabel.Content = string.Format(CardsFoundLabel, searchResultCount);
            }
            else if (OnlyShowSearchResults)
            {
                cardsFoundLabel.Content = OnlyShowSearchResultsLabel;
            }
            else
            {
                cardsFoundLabel.Content = ShowAllCardsLabel;
            }

            if (OnlyShowSearchResults)
            {
                crossFilterImage.Visibility = Visibility.Hidden;
                filterCardsButton.ToolTip = ShowAllCardsToolTip;
            }
            else
            {
                crossFilterImage.Visibility = Visibility.Visible;
                filterCardsButton.ToolTip = OnlyShowSearchResultsToolTip;
            }
        }
        
        /// <summary>
        /// Raised by CheckSelectAll and by the select-all checkbox after selection changes. It is
        /// not raised while suspendCheckSelectAll is set.
        /// </summary>
        public event EventHandler CardViewSelectionChanged;

        /// <summary>
        /// Replaces the list and resets search state. The frequency column appears only if some
        /// card has a non-zero Frequency, and it is inserted just before the word column.
        /// Alternative form columns and fonts come from the first card's deck alone. A null or
        /// empty input leaves an empty list with the frequency column removed.
        /// </summary>
        public void SetCardViews(IEnumerable<ICardView> cardViews)
        {
            CardViews.Clear();
            selectedCardViews.Clear();
            RemoveAlternativeFormColumns();

            if (cardViews != null && cardViews.Any(delegate(ICardView cardView) { return cardView.Card.Frequency != 0; }))
            {
                if (!CardsGridView.Columns.Contains(frequencyColumn))
                {
                    CardsGridView.Columns.Insert(CardsGridView.Columns.IndexOf(wordColumn), frequencyColumn);
                }
            }
            else
            {
                // Removing a column that is not present does nothing, so this is safe to call
                // repeatedly.
                CardsGridView.Columns.Remove(frequencyColumn);
            }

            if (cardViews != null)
            {
                // Card numbers are 1-based in input order. GetCardRange subtracts 1 to turn them
                // back into 0-based positions.
                int index = 1;
                ICardView firstCardView = null;
                
                foreach (ICardView cardView in cardViews)
                {
                    if (index == 1)
                    {
                        firstCardView = cardView;
                    }
                    
                    CardViews.Add(new DisplayCardView(cardView, index++));
                }

                if (firstCardView != null)
                {
                    if (firstCardView.Card.Deck != null)
                    {
                        AddAlternativeFormColumns(firstCardView);
                    }

                    // A card without a deck passes a null culture to the display settings that
                    // update the shared fonts.
                    new CultureDisplaySettings(firstCardView.Card.Deck != null ? firstCardView.Card.Deck.Culture : null).Update(CardFonts);

                    // Scroll to top.
                    cardsList.ScrollIntoView(CardViews[0]);
                }
            }

            // Clears everything left from a previous search: the flag, the search-result column,
            // the query text and the navigation buttons.
            searched = false;
            CardsGridView.Columns.Remove(searchResultColumn);
            searchText.Text = "";
            previousSearchResult.IsEnabled = false;
            nextSearchResult.IsEnabled = false;
            UpdateFilterButton();
            UpdateNoSearchResultsPanel();
            UpdateSelectedText();
        }

        /// <summary>
        /// Each new column is inserted just before the translation column, so the columns end up in
        /// definition order. For definitions A then B the order becomes word, A, B, translation.
        /// </summary>
        private void AddAlternativeFormColumns(ICardView firstCardView)
        {
            foreach (AlternativeFormDefinition alternativeFormDefinition in firstCardView.Card.Deck.AlternativeFormDefinitions)
            {
                GridViewColumn column = CreateAlternativeFormColumn(alternativeFormDefinition);
                CardsGridView.Columns.Insert(CardsGridView.Columns.IndexOf(translationColumn), column);
                alternativeFormColumns.Add(column, alternativeFormDefinition.Name);
            }
        }

        /// <summary>
        /// Removes each runtime column by reference, then empties the map so a new deck starts
        /// clean.
        /// </summary>
        private void RemoveAlternativeFormColumns()
        {
            foreach (KeyValuePair<GridViewColumn, string> pair in alternativeFormColumns)
            {
                CardsGridView.Columns.Remove(pair.Key);
            }
            
            alternativeFormColumns.Clear();
        }

        /// <summary>
        /// The header and the binding both use the definition name. For a definition named X the
        /// cell binds to the path AlternativeForms[X].
        /// </summary>
        private GridViewColumn CreateAlternativeFormColumn(AlternativeFormDefinition alternativeFormDefinition)
        {
            GridViewColumn column = new GridViewColumn { Header = alternativeFormDefinition.Name };
            column.HeaderContainerStyle = (Style) Resources["alternativeFormColumnHeaderStyle"];
            column.HeaderTemplate = (DataTemplate) Resources["alternativeFormColumnHeaderDataTemplate"];
            column.DisplayMemberBinding = new Binding(string.Format("AlternativeForms[{0}]", alternativeFormDefinition.Name));
            return column;
        }

        /// <summary>
        /// Reads IsSelected from every card in the underlying collection, including cards the
        /// filter hides. The result is in load order, not in the view's sort order.
        /// </summary>
        public IList<ICardView> GetSelectedCardViews()
        {
            return (from cardView in CardViews.Cast<DisplayCardView>()
                    where cardView.IsSelected
                    select (ICardView) cardView).ToList();
        }

        private void expandCollapseSearch_Click(object sender, RoutedEventArgs e)
        {
            ShowSearchBox = !ShowSearchBox;
        }
    
        private void expandCollapseLargeView_Click(object sender, RoutedEventArgs e)
        {
            ShowLargeView = !ShowLargeView;
        }

        /// <summary>
        /// Selecting a row that is not a match clears CurrentSearchResult, so navigation then
        /// starts from SelectedIndex instead.
        /// </summary>
        private void cardsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectedText();
            
            if (cardsList.SelectedItem != null && ((DisplayCardView) cardsList.SelectedItem).IsSearchResult)
            {
                CurrentSearchResult = (DisplayCardView) cardsList.SelectedItem;
            }
            else
            {
                CurrentSearchResult = null;
            }
        }

        /// <summary>
        /// With multi-select on, the text reads, for example, "2 of 10 card(s) selected.", where 10
        /// is all loaded cards and not just the filtered ones. Otherwise only the total is shown.
        /// </summary>
        private void UpdateSelectedText()
        {
            if (AllowMultiSelect)
            {
                cardsSelectedLabel.Content = string.Format("{0} of {1} card(s) selected.", selectedCardViews.Count, CardViews.Count);
            }
            else
            {
                cardsSelectedLabel.Content = string.Format("{0} card(s).", CardViews.Count);
            }
        }

        /// <summary>
        /// Runs the query against every card and counts the matches. When the filter is on,
        /// non-matching cards are unticked because the refresh will hide them. After the refresh
        /// applies filter and sort, the first match in displayed order becomes current. The
        /// search-result column is added before the index column on the first search.
        /// </summary>
        private void search_Click(object sender, RoutedEventArgs e)
        {
            searchResultCount = 0;
            DisplayCardView firstSearchResult = null;

            foreach (DisplayCardView cardView in CardViews)
            {
                cardView.Search(searchText.Text);
                
                if (cardView.IsSearchResult)
                {
                    searchResultCount++;
                }
                else if (OnlyShowSearchResults)
                {
                    cardView.IsSelected = false;
                    selectedCardViews.Remove(cardView);
                }
            }

            // Refreshing re-runs the filter with the new IsSearchResult values before the
            // displayed order is scanned for the first match.
            ListCollectionView defaultView = (ListCollectionView)CollectionViewSource.GetDefaultView(cardsList.ItemsSource);
            defaultView.Refresh();

            foreach (DisplayCardView cardView in defaultView)
            {
                if (cardView.IsSearchResult)
                {
                    firstSearchResult = cardView;
                    break;
                }
            }

            // With a single match there is nothing to step to, so both buttons need at least two
            // matches.
            previousSearchResult.IsEnabled = searchResultCount > 1;
            nextSearchResult.IsEnabled = searchResultCount > 1;
            CurrentSearchResult = firstSearchResult;

            if (CurrentSearchResult != null && OnlyShowSearchResults)
            {
                cardsList.SelectedItem = CurrentSearchResult;
            }

            searched = true;

            if (!CardsGridView.Columns.Contains(searchResultColumn))
            {
                CardsGridView.Columns.Insert(CardsGridView.Columns.IndexOf(indexColumn), searchResultColumn);
            }

            CheckSelectAll();
            UpdateFilterButton();
            UpdateNoSearchResultsPanel();
            UpdateSelectedText();
        }

        private void searchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            search.IsEnabled = !string.IsNullOrEmpty(searchText.Text);
        }

        /// <summary>
        /// Walks the displayed items (already sorted and filtered) backwards from the current
        /// position and wraps from the end. For example, with 5 rows, current 1 and matches at 1
        /// and 3, rows 0, then 4 and 3 are checked, so row 3 is chosen. With no current match or
        /// selection (index -1), the first loop is skipped and the last match is picked.
        /// </summary>
        private void previousSearchResult_Click(object sender, RoutedEventArgs e)
        {
            if (searchResultCount > 0)
            {
                int currentIndex;

                if (CurrentSearchResult != null)
                {
                    currentIndex = cardsList.Items.IndexOf(CurrentSearchResult);
                }
                else
                {
                    currentIndex = cardsList.SelectedIndex;
                }

                bool found = false;

                // Loop backwards from the current index.
                for (int index = currentIndex - 1; index >= 0 && !found; index--)
                {
                    DisplayCardView cardView = (DisplayCardView) cardsList.Items[index];

                    if (cardView.IsSearchResult)
                    {
                        CurrentSearchResult = cardView;
                        found = true;
                    }
                }

                // If we haven't found a previous search result, loop backwards from the end.
                if (!found)
                {
                    for (int index = cardsList.Items.Count - 1; index > currentIndex && !found; index--)
                    {
                        DisplayCardView cardView = (DisplayCardView)cardsList.Items[index];

                        if (cardView.IsSearchResult)
                        {
                            CurrentSearchResult = cardView;
                            found = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors previousSearchResult_Click going forwards and wrapping from the top. With index
        /// -1, the first match is picked. The current match itself is never revisited, so with one
        /// match the selection stays put.
        /// </summary>
        private void nextSearchResult_Click(object sender, RoutedEventArgs e)
        {
            if (searchResultCount > 0)
            {
                int currentIndex;

                if (CurrentSearchResult != null)
                {
                    currentIndex = cardsList.Items.IndexOf(CurrentSearchResult);
                }
                else
                {
                    currentIndex = cardsList.SelectedIndex;
                }

                bool found = false;

                // Loop forwards from the current index.
                for (int index = currentIndex + 1; index < cardsList.Items.Count && !found; index++)
                {
                    DisplayCardView cardView = (DisplayCardView) cardsList.Items[index];

                    if (cardView.IsSearchResult)
                    {
                        CurrentSearchResult = cardView;
                        found = true;
                    }
                }

                // If we haven't found a next search result, loop from the beginning.
                if (!found)
                {
                    for (int index = 0; index < currentIndex && !found; index++)
                    {
                        DisplayCardView cardView = (DisplayCardView)cardsList.Items[index];

                        if (cardView.IsSearchResult)
                        {
                            CurrentSearchResult = cardView;
                            found = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the selected cards' 0-based positions, takes the first as start and the last as
        /// end, and records each gap as an exclusion. For example, ticked numbers 2, 3, 6, 7, 9
        /// become 1, 2, 5, 6, 8, giving start 1, end 8 and exclusions (3,4) and (7,7). With nothing
        /// ticked the result is start -1 and end -1 with no exclusions.
        /// </summary>
        public CardRange GetCardRange()
        {
            IEnumerable<int> indices = from cardView in CardViews.Cast<DisplayCardView>()
                                       where cardView.IsSelected
                                       orderby cardView.Index ascending
                                       select cardView.Index - 1;
            int start = -1;
            int end = -1;
            List<CardRange.Exclusion> exclusions = new List<CardRange.Exclusion>();

            foreach (int index in indices)
            {
                if (start == -1)
                {
                    start = index;
                }
                else if (end != index - 1)
                {
                    exclusions.Add(new CardRange.Exclusion(end + 1, index - 1));
                }

                end = index;
            }

            return new CardRange(start, end, exclusions);
        }

        /// <summary>
        /// Turns multi-select on, clears every tick, then ticks each position from the range.
        /// Positions index the underlying collection in load order, matching GetCardRange's number
        /// minus 1. The header checkbox update is queued at Loaded priority so the checkbox exists
        /// in the visual tree when CheckSelectAll looks for it.
        /// </summary>
        public void SetCardRange(CardRange cardRange)
        {
            AllowMultiSelect = true;

            foreach (DisplayCardView cardView in CardViews)
            {
                cardView.IsSelected = false;
            }
            selectedCardViews.Clear();

            if (cardRange != null)
            {
                foreach (int index in cardRange.GetCardIndices())
                {
                    CardViews[index].IsSelected = true;
                    selectedCardViews.Add(CardViews[index]);
                }
            }

            // Wait until everything has been loaded.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(delegate
                                                                         {
                                                                             CheckSelectAll();
                                                                         }));
        }

        /// <summary>
        /// Clicking the column that is already sorted flips the direction, and a different column
        /// starts ascending. Both the view and the list's items are refreshed so the new order
        /// shows.
        /// </summary>
        private void Sort(DisplayCardViewCompare compare, string alternativeForm)
        {
            if (sort.Compare != compare)
            {
                sort.Ascending = true;
            }
            else
            {
                sort.Ascending = !sort.Ascending;
            }

            sort.Compare = compare;
            sort.AlternativeForm = alternativeForm;

            CollectionViewSource.GetDefaultView(CardViews).Refresh();
            cardsList.Items.Refresh();
        }
    
        /// <summary>
        /// Sorting by search result is ignored until a search has marked cards.
        /// </summary>
        private void SearchResultHeader_Click(object sender, RoutedEventArgs e)
        {
            if (searched)
            {
                Sort(DisplayCardViewCompare.SearchResult, null);
            }
        }
    
        private void IndexHeader_Click(object sender, RoutedEventArgs e)
        {
            Sort(DisplayCardViewCompare.Index, null);
        }

        private void FrequencyHeader_Click(object sender, RoutedEventArgs e)
        {
            Sort(DisplayCardViewCompare.Frequency, null);
        }

        private void WordHeader_Click(object sender, RoutedEventArgs e)
        {
            Sort(DisplayCardViewCompare.Word, null);
        }

        private void TranslationHeader_Click(object sender, RoutedEventArgs e)
        {
            Sort(DisplayCardViewCompare.Translation, null);
        }

        private void MistakesHeader_Click(object sender, RoutedEventArgs e)
        {
            Sort(DisplayCardViewCompare.Mistakes, null);
        }

        private void WeightingHeader_Click(object sender, RoutedEventArgs e)
        {
            Sort(DisplayCardViewCompare.Weighting, null);
        }

        /// <summary>
        /// Finds the definition name through the clicked header's column. The lookup needs the
        /// header to belong to one of the runtime alternative form columns.
        /// </summary>
        private void AlternativeFormHeader_Click(object sender, RoutedEventArgs e)
        {
            Sort(DisplayCardViewCompare.AlternativeForm, alternativeFormColumns[((GridViewColumnHeader) sender).Column]);
        }

        /// <summary>
        /// Receives every header gripper drag. It resets the select and search-result columns to
        /// their fixed widths after any change and leaves other columns resizable.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;

            if (thumb.TemplatedParent is GridViewColumnHeader)
            {
                GridViewColumnHeader gridViewColumnHeader = thumb.TemplatedParent as GridViewColumnHeader;
                
                if (gridViewColumnHeader.Column == searchResultColumn)
                {
                    if (searchResultColumn.ActualWidth != SearchResultColumnWidth)
                    {
                        searchResultColumn.Width = SearchResultColumnWidth;
                    }
                }
                else if (gridViewColumnHeader.Column == selectColumn)
                {
                    if (selectColumn.ActualWidth != SelectColumnWidth)
                    {
                        selectColumn.Width = SelectColumnWidth;
                    }
                }
            }
        }

        /// <summary>
        /// The property callback does all the work: filtering, deselecting hidden cards and
        /// updating labels.
        /// </summary>
        private void filterCardsButton_Click(object sender, RoutedEventArgs e)
        {
            OnlyShowSearchResults = !OnlyShowSearchResults;
        }

        /// <summary>
        /// The panel shows only while the control is enabled and filtering. After a search with 0
        /// matches it shows the no-cards message. After a search with matches it is hidden. Before
        /// any search it shows without that message and opens the search box, if enabled, so a
        /// query can be typed.
        /// </summary>
        private void UpdateNoSearchResultsPanel()
        {
            if (IsEnabled && OnlyShowSearchResults)
            {
                if (searched)
                {
                    if (searchResultCount == 0)
                    {
                        noSearchResultsPanel.Visibility = Visibility.Visible;
                        noCardsFound.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        noSearchResultsPanel.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    noSearchResultsPanel.Visibility = Visibility.Visible;
                    noCardsFound.Visibility = Visibility.Collapsed;

                    if (EnableSearchBox)
                    {
                        ShowSearchBox = true;
                    }
                }
            }
            else
            {
                noSearchResultsPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Climbs the visual tree from the clicked element to a ListViewItem, so double-clicks on
        /// headers or empty space do not toggle the large view.
        /// </summary>
        private void cardsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject obj = (DependencyObject) e.OriginalSource;
            
            while (obj != null && !(obj is ListViewItem))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }

            if (obj != null && EnableLargeView)
            {
                ShowLargeView = !ShowLargeView;
            }
        }

        private void showAllCardsHyperlink_Click(object sender, RoutedEventArgs e)
        {
            OnlyShowSearchResults = false;
        }

        /// <summary>
        /// The no-results panel depends on IsEnabled, so it is recomputed when that changes.
        /// </summary>
        private void cardSearchList2_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateNoSearchResultsPanel();
        }

        /// <summary>
        /// Ticks or unticks every card that passes the filter and rebuilds selectedCardViews from
        /// them. A null check state counts as unchecked. The suspend flag keeps Checked/Unchecked
        /// handlers fired by the flag changes from running CheckSelectAll for each card. The
        /// selection event is raised once at the end, and the finally block clears the flag even if
        /// a handler throws.
        /// </summary>
        private void selectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = ((CheckBox) sender).IsChecked ?? false;
            suspendCheckSelectAll = true;

            try
            {
                selectedCardViews.Clear();
                ListCollectionView defaultView = (ListCollectionView)CollectionViewSource.GetDefaultView(CardViews);

                foreach (DisplayCardView cardView in defaultView)
                {
                    cardView.IsSelected = isChecked;

                    if (isChecked)
                    {
                        selectedCardViews.Add(cardView);
                    }
                }
                
                UpdateSelectedText();
                
                if (CardViewSelectionChanged != null)
                {
                    CardViewSelectionChanged(this, EventArgs.Empty);
                }
            }
            finally
            {
                suspendCheckSelectAll = false;
            }
        }
    
        /// <summary>
        /// Records the row's card as ticked, then updates the header checkbox and the count.
        /// </summary>
        private void selectCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            DisplayCardView cardView = (DisplayCardView) ((CheckBox) sender).DataContext;
            selectedCardViews.Add(cardView);
            CheckSelectAll();
        }

        /// <summary>
        /// Takes the first CheckBox under the header row as the select-all box. It sets that box to
        /// true when every visible card is ticked, false when none are, and indeterminate
        /// otherwise; for example, 3 of 10 gives indeterminate. It is skipped when there is no
        /// select column or during a bulk change, and it raises CardViewSelectionChanged.
        /// </summary>
        private void CheckSelectAll()
        {
            if (AllowMultiSelect && !suspendCheckSelectAll)
            {
                GridViewHeaderRowPresenter gridViewHeaderRowPresenter = WPFUtility.FindVisualChild<GridViewHeaderRowPresenter>(cardsList);
                CheckBox selectAllCheckBox = WPFUtility.FindVisualChild<CheckBox>(gridViewHeaderRowPresenter);
                ListCollectionView defaultView = (ListCollectionView)CollectionViewSource.GetDefaultView(CardViews);

                if (selectedCardViews.Count == defaultView.Count)
                {
                    selectAllCheckBox.IsChecked = true;
                }
                else if (selectedCardViews.Count == 0)
                {
                    selectAllCheckBox.IsChecked = false;
                }
                else
                {
                    selectAllCheckBox.IsChecked = null;
                }

                UpdateSelectedText();
                
                if (CardViewSelectionChanged != null)
                {
                    CardViewSelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Drops the row's card from the ticked set, then updates the header checkbox and the
        /// count.
        /// </summary>
        private void selectCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            DisplayCardView cardView = (DisplayCardView) ((CheckBox) sender).DataContext;
            selectedCardViews.Remove(cardView);
            CheckSelectAll();
        }
    }
}
