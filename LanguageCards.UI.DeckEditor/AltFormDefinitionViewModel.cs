/*
 * Holds one alternative form definition as the deck editor shows it: a name and an enabled flag,
 * each of which raises PropertyChanged with its own name when set. CardEditList listens to these
 * events to rebuild its grid columns, and it listens to AltFormDefViewModelCollection's add and
 * remove notifications to rebuild each card's forms.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LanguageCards.UI.DeckEditor
{
    /// <summary>
    /// An alternative form definition of the edited deck; only enabled definitions are saved with the deck.
    /// </summary>
    public class AltFormDefinitionViewModel : INotifyPropertyChanged
    {
        private string name;
        private bool isEnabled;

        public string Name
        {
            get { return this.name; }
            set
            {
                // The event is raised on every assignment, even when the new value equals the old
                // one.
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }
        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                this.isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class AltFormDefViewModelCollection : ObservableCollection<AltFormDefinitionViewModel>
    {
    }
}
