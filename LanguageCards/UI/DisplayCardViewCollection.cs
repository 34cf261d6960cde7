/*
 * An observable collection of display card views, so bound lists are notified when items are added
 * or removed.
 */
using System.Collections.ObjectModel;

namespace LanguageCards.UI
{
    internal class DisplayCardViewCollection : ObservableCollection<DisplayCardView>
    {
    }
}
