/*
 * Holds one study session over a deck: the deck, the card weightings, a range of its cards, a
 * selector that picks from that range, and the time spent. Binding has a fixed order: BindToCards
 * attaches the deck and binds the weightings to its cards, and only then can BindToSelection copy
 * the range's cards and hand them to the selector. ReadXml and WriteXml store everything but the
 * name, and leave out the deck when it is shared. Read, Clone and UnshareDeck therefore bind again
 * after getting a game from Serialization, passing in a shared deck where one is used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxdaLix.General;

namespace LanguageCards
{
  public class Game : IXmlSerializable
  {
    #region Properties

    public Deck Deck { get; private set; }
    /// <summary>
    /// When true, WriteXml leaves the deck out, so the deck must be supplied again on reading.
    /// </summary>
    public bool UsesSharedDeck { get; private set; }

    public CardRange CardRange { get; private set; }
    public CardSelector CardSelector { get; private set; }
    public CardWeightings CardWeightings { get; private set; }

    /// <summary>
    /// A read-only view over the cards CardRange copied from the deck, set only by BindToSelection.
    /// </summary>
    public IList<Card> Cards { get; private set; }

    public TimeSpan TimeElapsed { get; private set; }

    public int Index { get; set; }

    private string name = string.Empty;
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        name = value;
      }
    }

    public CultureInfo Culture
    {
      get
      {
        if (Deck == null)
        {
          return null;
        }
        return Deck.Culture;
      }
    }

    public string CultureDisplayName
    {
      get
      {
        if (Deck != null)
        {
          return Deck.CultureDisplayName;
        }
        return null;
      }
    }


    public bool IsFinished
    {
      get
      {
        // A game with no selector yet, for example one never bound to a selection, counts as
        // finished.
        if (CardSelector == null)
        {
          return true;
        }
        return CardSelector.IsFinished;
      }
    }

    public bool BoundToCards { get; private set; }
    public bool BoundToSelection { get; private set; }
    #endregion


    public Game()
    {
    }


    public void BindToCards(Deck deck, bool usesSharedDeck, CardWeightings weightings)
    {
      if (deck == null)
      {
        throw new ArgumentNullException("deck");
      }
      if (weightings == null)
      {
        throw new ArgumentNullException("weightings");
      }
      Deck = deck;
      UsesSharedDeck = usesSharedDeck;
      CardWeightings = weightings;
      CardWeightings.BindToCards(deck.Cards);
      BoundToCards = true;
    }

    /// <summary>
    /// Must follow BindToCards. The range is checked against the deck's card count, and the
    /// selector is bound to the range's copy with the same weightings.
    /// </summary>
    public void BindToSelection(CardRange cardRange, CardSelector cardSelector)
    {
      if (!BoundToCards)
      {
        throw new InvalidOperationException("Game is not bound to cards.");
      }
      if (cardRange == null)
      {
        throw new ArgumentNullException("cardRange");
      }
      if (cardSelector == null)
      {
        throw new ArgumentNullException("cardSelector");
      }
      if (!cardRange.Validate(Deck.Cards.Count))
      {
        throw new ArgumentException("Invalid card range.", "cardRange");
      }
      CardRange = cardRange;
      CardSelector = cardSelector;
      var cards = CardRange.CopyCards(Deck.Cards);
      CardSelector.BindToCards(cards, CardWeightings);
      Cards = new ReadOnlyCollection<Card>(cards);
      BoundToSelection = true;
    }

    /// <summary>
    /// A null argument keeps the current Deck as the game's own deck, while a non-null one switches
    /// to the shared deck. In both cases the existing range and selector are bound again.
    /// </summary>
    public void Rebind(Deck sharedDeck)
    {
      if (sharedDeck != null)
      {
        BindToCards(sharedDeck, true, CardWeightings);
      }
      else
      {
        BindToCards(Deck, false, CardWeightings);
      }
      BindToSelection(CardRange, CardSelector);
    }


    public Game Clone()
    {
      Game game = Serialization.Clone(this);
      // A shared game passes its own Deck, so the copy uses the same deck instance. Name is set
      // afterwards because WriteXml does not store it.
      game.Rebind(UsesSharedDeck ? Deck : null);
      game.Name = Name;
      return game;
    }


    #region Time Elapsed

    public void AddTimeElapsed(TimeSpan time)
    {
      // TimeSpan.Add returns a new value, so the result has to be assigned back.
      TimeElapsed = TimeElapsed.Add(time);
    }

    public void ResetTimeElapsed()
    {
      TimeElapsed = new TimeSpan();
    }
    #endregion


    #region Object Overrides

    public override string ToString()
    {
      return Name;
    }
    #endregion


    #region Static Methods

    public static Game Read(Stream stream, Deck sharedDeck)
    {
      try
      {
        // If the file has no Deck element, game.Deck is null. Without a shared deck, BindToCards
        // then throws ArgumentNullException, and that is reported below as "Invalid file format."
        var game = Serialization.Read<Game>(stream);
        if (sharedDeck != null)
        {
          game.BindToCards(sharedDeck, true, game.CardWeightings);
        }
        else
        {
          game.BindToCards(game.Deck, false, game.CardWeightings);
        }
        game.BindToSelection(game.CardRange, game.CardSelector);
        return game;
      }
      catch (InvalidOperationException ex)
      {
        throw new FileFormatException(ex.Message, ex);
      }
      catch (ArgumentException ex)
      {
        // This also catches ArgumentNullException, since it derives from ArgumentException.
        throw new FileFormatException("Invalid file format.", ex);
      }
    }

    public static Game Load(string fileName)
    {
      using (var stream = File.OpenRead(fileName))
      {
        var game = Read(stream, null);
        // The name comes from the file name, so "Verbs.lcgame" becomes "Verbs".
        game.Name = Path.GetFileNameWithoutExtension(fileName);
        return game;
      }
    }


    /// <summary>
    /// Wraps a <see cref="Deck"/> in a <see cref="Game"/>.
    /// </summary>
    public static Game WrapDeck(Deck deck, bool useEntireDeck)
    {
      // Create the game object.
      var game = new Game();
      var cardWeightings = new CardWeightings(deck.Cards);
      game.BindToCards(deck, false, cardWeightings);
      var cardSelector = new DefaultCardSelector();
      cardSelector.BindToCards(deck.Cards, game.CardWeightings);
      CardRange cardRange;
      if (useEntireDeck)
      {
        // A deck of 40 cards gives the range 0 to 39. Otherwise CardRange(deck) picks its own
        // range.
        cardRange = new CardRange(0, deck.Cards.Count - 1, deck);
      }
      else
      {
        cardRange = new CardRange(deck);
      }
      game.BindToSelection(cardRange, cardSelector);
      return game;
    }

    /// <summary>
    /// Loads either a deck or game and wraps it in a <see cref="Game"/> if required.
    /// </summary>
    public static Game LoadGameOrDeck(string filename, bool useEntireDeck, out bool isDeck)
    {
      // The extension is compared in lower case, so ".LCDECK" also matches, and any extension
      // other than .lcdeck is loaded as a game.
      switch (Path.GetExtension(filename).ToLower())
      {
        case ".lcdeck":
          isDeck = true;
          try
          {
            return WrapDeck(Deck.Load(filename), useEntireDeck);
          }
          catch (ArgumentException ex)
          {
            throw new FileFormatException(ex.Message, ex);
          }
        case ".lcgame":
        default:
          isDeck = false;
          break;
      }
      return Load(filename);
    }

    public static Game LoadGameOrDeck(string filename, bool useEntireDeck)
    {
      bool isDeck;
      return LoadGameOrDeck(filename, useEntireDeck, out isDeck);
    }

    public static Game LoadGameOrDeck(string filename)
    {
      // useEntireDeck matters only when the file is a deck.
      return LoadGameOrDeck(filename, true);
    }


    /// <summary>
    /// The copy keeps the current Deck but marks it as not shared, so its next WriteXml writes the
    /// deck into the game file.
    /// </summary>
    public Game UnshareDeck()
    {
      var game = Serialization.Clone(this);
      game.BindToCards(Deck, false, game.CardWeightings);
      game.BindToSelection(game.CardRange, game.CardSelector);
      game.Name = Name;
      return game;
    }
    #endregion


    #region IXmlSerializable Members

    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      // The reads must follow WriteXml's order: optional Deck, CardRange, the CardSelector
      // wrapper, CardWeightings, then SecondsElapsed.
      reader.ReadStartElement();
      // Whether a Deck element is present is the only thing that decides UsesSharedDeck.
      if (reader.Name == "Deck")
      {
        UsesSharedDeck = false;
        var deckSerializer = new XmlSerializer(typeof(Deck));
        Deck = (Deck)deckSerializer.Deserialize(reader);
      }
      else
      {
        UsesSharedDeck = true;
        Deck = null;
      }
      var cardRangeSerializer = new XmlSerializer(typeof(CardRange));
      CardRange = (CardRange)cardRangeSerializer.Deserialize(reader);

      reader.ReadStartElement("CardSelector");
      // The selector is read inside its wrapper element because WriteXml stores it under its
      // runtime type.
      CardSelector = LanguageCards.CardSelector.Read(reader);
      reader.ReadEndElement();

      var cardWeightingsSerializer = new XmlSerializer(typeof(CardWeightings));
      CardWeightings = (CardWeightings)cardWeightingsSerializer.Deserialize(reader);
      // Only whole seconds are stored, so 90.7 seconds comes back as 90.
      TimeElapsed = new TimeSpan(0, 0, Convert.ToInt32(reader.ReadElementString("SecondsElapsed")));
      // This closes the game's own element, which was opened by the first ReadStartElement.
      reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
      // A shared deck is left out, so ReadXml sees CardRange first and marks the game as shared.
      if ((Deck != null) && (!UsesSharedDeck))
      {
        var deckSerializer = new XmlSerializer(typeof(Deck));
        deckSerializer.Serialize(writer, Deck);
      }
      var cardRangeSerializer = new XmlSerializer(typeof(CardRange));
      cardRangeSerializer.Serialize(writer, CardRange);
      writer.WriteStartElement("CardSelector");
      // Using the runtime type means the fields of a subclass of CardSelector are written too.
      var cardSelectorSerializer = new XmlSerializer(CardSelector.GetType());
      cardSelectorSerializer.Serialize(writer, CardSelector);
      writer.WriteEndElement();
      var cardWeightingsSerializer = new XmlSerializer(typeof(CardWeightings));
      cardWeightingsSerializer.Serialize(writer, CardWeightings);
      // The cast drops any fraction of a second.
      writer.WriteElementString("SecondsElapsed", ((int)TimeElapsed.TotalSeconds).ToString());
    }
    #endregion
  }
}
