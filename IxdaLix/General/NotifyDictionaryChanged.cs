/*
 * The notification family of ObservableDictionary, shaped like INotifyCollectionChanged: an
 * interface with one event, its handler delegate, the event arguments and the kinds of change.
 * Add carries the new entry, Remove the old entry, Replace both, and Reset neither.
 */
using System;
using System.Collections;

namespace IxdaLix.General
{
    /// <summary>
    /// Notifies listeners of changes to a dictionary, such as when an entry is added or removed.
    /// </summary>
    public interface INotifyDictionaryChanged
    {
        event NotifyDictionaryChangedEventHandler DictionaryChanged;
    }

    public delegate void NotifyDictionaryChangedEventHandler(object sender, NotifyDictionaryChangedEventArgs e);

    /// <summary>
    /// Describes the action that caused a DictionaryChanged event.
    /// </summary>
    public enum NotifyDictionaryChangedAction
    {
        Add,
        Remove,
        Replace,
        Reset
    }

    /// <summary>
    /// Provides data for the DictionaryChanged event.
    /// </summary>
    public class NotifyDictionaryChangedEventArgs : EventArgs
    {
        public NotifyDictionaryChangedEventArgs(NotifyDictionaryChangedAction action)
            : this(action, null, null)
        {
        }

        public NotifyDictionaryChangedEventArgs(NotifyDictionaryChangedAction action, DictionaryEntry? newItem)
            : this(action, newItem, null)
        {
        }

        public NotifyDictionaryChangedEventArgs(NotifyDictionaryChangedAction action, DictionaryEntry? newItem, DictionaryEntry? oldItem)
        {
            Action = action;
            NewItem = newItem;
            OldItem = oldItem;
        }

        public NotifyDictionaryChangedAction Action { get; private set; }

        /// <summary>
        /// The entry after an Add or a Replace, otherwise null.
        /// </summary>
        public DictionaryEntry? NewItem { get; private set; }

        /// <summary>
        /// The entry before a Remove or a Replace, otherwise null.
        /// </summary>
        public DictionaryEntry? OldItem { get; private set; }
    }
}
