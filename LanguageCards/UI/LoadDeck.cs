using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxdaLix.Controls;
using Microsoft.Win32;

namespace LanguageCards.UI
{
	public class LoadDeckEventArgs : EventArgs
	{
		public LoadDeckEventArgs(string deckFileName)
		{
			DeckFileName = deckFileName;
		}

		/// <summary>
		/// The deck or game file to load; null when a deck is to be imported.
		/// </summary>
		public string DeckFileName { get; private set; }
	}

	/// <summary>
	/// Lets the user choose a deck: open a deck or game file, take one of the shared decks, or import one.
	/// </summary>
	public class LoadDeck : UserControl
	{
		private readonly OpenFileDialog openDeckDialog = new OpenFileDialog
		{
			Title = "Open Deck",
			Filter = "LanguageCards Decks and Games|*.lcdeck;*.lcgame|LanguageCards Decks|*.lcdeck|LanguageCards Games|*.lcgame"
		};

		public LoadDeck()
		{
			Button openDeck = new Button { Content = "Open Deck...", Margin = new Thickness(0, 0, 4, 0), Padding = new Thickness(4, 1, 4, 1) };
			openDeck.Click += openDeck_Click;
			DropDownButton sharedDeck = new DropDownButton { Content = "Shared Deck", Margin = new Thickness(0, 0, 4, 0), Padding = new Thickness(4, 1, 4, 1) };
			sharedDeck.IsEnabled = InsertSharedDeckMenuItems(sharedDeck.DropDown, null).Length > 0;
			Button importDeck = new Button { Content = "Import...", Padding = new Thickness(4, 1, 4, 1) };
			importDeck.Click += importDeck_Click;

			StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
			panel.Children.Add(openDeck);
			panel.Children.Add(sharedDeck);
			panel.Children.Add(importDeck);
			Content = panel;
		}

		/// <summary>
		/// Raised with the file name when the user opens a deck file or chooses a shared deck.
		/// </summary>
		public event EventHandler<LoadDeckEventArgs> LoadDeckFromFile;

		/// <summary>
		/// Raised when the user wants to import a deck from a dictionary.
		/// </summary>
		public event EventHandler<LoadDeckEventArgs> ImportDeck;

		/// <summary>
		/// Adds a menu item for each shared deck to <paramref name="parent"/>, before <paramref name="insertBefore"/>
		/// or at the end if that is null. Clicking one raises LoadDeckFromFile.
		/// </summary>
		/// <returns>The added items.</returns>
		public MenuItem[] InsertSharedDeckMenuItems(ItemsControl parent, FrameworkElement insertBefore)
		{
			int index = insertBefore != null ? parent.Items.IndexOf(insertBefore) : parent.Items.Count;
			List<MenuItem> menuItems = new List<MenuItem>();
			foreach (SharedDeck sharedDeck in SharedDecks.GetSharedDecks())
			{
				MenuItem menuItem = new MenuItem
				{
					Header = string.Format("{0} ({1})", sharedDeck.Name, sharedDeck.Culture.DisplayName),
					Tag = sharedDeck.FileName
				};
				menuItem.Click += sharedDeckMenuItem_Click;
				parent.Items.Insert(index++, menuItem);
				menuItems.Add(menuItem);
			}
			return menuItems.ToArray();
		}

		private void OnLoadDeckFromFile(string fileName)
		{
			if (LoadDeckFromFile != null)
				LoadDeckFromFile(this, new LoadDeckEventArgs(fileName));
		}

		private void sharedDeckMenuItem_Click(object sender, RoutedEventArgs e)
		{
			OnLoadDeckFromFile((string)((MenuItem)sender).Tag);
		}

		private void openDeck_Click(object sender, RoutedEventArgs e)
		{
			if (openDeckDialog.ShowDialog(Window.GetWindow(this)).GetValueOrDefault(false))
				OnLoadDeckFromFile(openDeckDialog.FileName);
		}

		private void importDeck_Click(object sender, RoutedEventArgs e)
		{
			if (ImportDeck != null)
				ImportDeck(this, new LoadDeckEventArgs(null));
		}
	}
}
