/*
 * Chooses each card row's style in a WPF ListView, so cards flagged as search results look
 * different from the others.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanguageCards.UI
{
    class CardSearchListItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The casts throw unless the items are DisplayCardView objects shown in ListViewItem
            // containers.
            var card = (DisplayCardView)item;
            var control = (ListViewItem)container;

            if (card.IsSearchResult)
            {
                return (Style)control.TryFindResource("searchResultStyle");
            }
            else
            {
                return (Style)control.TryFindResource("normalListViewStyle");
            }
        }
    }
}
