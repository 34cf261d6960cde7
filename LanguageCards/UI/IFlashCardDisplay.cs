using System;

namespace LanguageCards.UI {
	/// <summary>
	/// A display that plays a game's cards: it asks for each next card through NextCard and ends when there is none.
	/// </summary>
	public interface IFlashCardDisplay {
		bool IsPaused { get; }
		void Pause();
		void Resume();
		bool HasEnded { get; }
		event EventHandler<NextCardEventArgs> NextCard;
		void Start();
		void Show(Card card);
	}
}
