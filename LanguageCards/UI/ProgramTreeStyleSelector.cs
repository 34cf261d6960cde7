/*
 * Picks each program-tree item's style by runtime type, looked up by resource key from the
 * container: runs and the runs level get the grouping style, games and decks the plain one, the
 * root its own, and anything else, including the decks level, the single style.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanguageCards.UI
{
	/// <summary>
	/// StyleSelector implementation that returns different TreeViewItem styles
	/// for the items used in the program tree.
	/// </summary>
	class ProgramTreeStyleSelector : StyleSelector
	{
		public override Style SelectStyle(object item, DependencyObject container)
		{
			FrameworkElement element = (FrameworkElement)container;

			if (item is RunProxy || (item is ProgramLevel && ((ProgramLevel)item).IsRuns))
				return (Style)element.TryFindResource("groupingTreeViewItem");

			else if (item is GameProxy)
				return (Style)element.TryFindResource("singlePlainTreeViewItem");

			else if (item is Deck)
				return (Style)element.TryFindResource("singlePlainTreeViewItem");

			else if (item is ProgramProxy)
				return (Style)element.TryFindResource("rootTreeViewItem");

			else
				return (Style)element.TryFindResource("singleTreeViewItem");
		}
	}
}
