/*
 * Picks the data template for each program-tree item by testing the item's runtime type in a fixed
 * order and looking the template up by resource key from the container element; an item of no
 * listed type gets null.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanguageCards.UI
{
	/// <summary>
	/// DataTemplateSelector implementation that returns different DataTemplates
	/// for the items used in the program tree.
	/// </summary>
	class ProgramTreeDataTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			FrameworkElement element = (FrameworkElement)container;

			if (item is ProgramProxy)
				return (DataTemplate)element.TryFindResource("programDataTemplate");

			// Both tree folders share one class, so IsRuns chooses between the runs and decks
			// templates.
			if (item is ProgramLevel)
				return ((ProgramLevel)item).IsRuns ?
					(DataTemplate)element.TryFindResource("runsDataTemplate") :
					(DataTemplate)element.TryFindResource("decksDataTemplate");

			if (item is RunProxy)
				return (DataTemplate)element.TryFindResource("runDataTemplate");

			if (item is GameProxy)
				return (DataTemplate)element.TryFindResource("gameDataTemplate");

			if (item is Deck)
				return (DataTemplate)element.TryFindResource("deckDataTemplate");

			return null;
		}
	}
}
