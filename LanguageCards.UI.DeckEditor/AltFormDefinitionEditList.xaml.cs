using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualBasic;

namespace LanguageCards.UI.DeckEditor
{
    /// <summary>
    /// Lists the alternative form definitions of the edited deck (ItemsSource); a checked definition is saved with the deck.
    /// </summary>
    public partial class AltFormDefinitionEditList : ListBox
    {
        public AltFormDefinitionEditList()
        {
            InitializeComponent();
        }

        private IList<AltFormDefinitionViewModel> Definitions
        {
            get { return (IList<AltFormDefinitionViewModel>)this.ItemsSource; }
        }

        /// <summary>
        /// Adds an enabled definition, selects it and asks for its name.
        /// </summary>
        public AltFormDefinitionViewModel Add()
        {
            AltFormDefinitionViewModel definition = new AltFormDefinitionViewModel { Name = "New Alternative Form", IsEnabled = true };
            this.Definitions.Add(definition);
            this.SelectedItem = definition;
            this.ScrollIntoView(definition);
            this.Rename();
            return definition;
        }
        /// <summary>
        /// Asks for a new name of the selected definition; a name that another definition has is refused.
        /// </summary>
        public void Rename()
        {
            AltFormDefinitionViewModel definition = (AltFormDefinitionViewModel)this.SelectedItem;
            string name = Interaction.InputBox("Name of the alternative form:", "Alternative Form", definition.Name);
            if (name.Length > 0)
                if (this.Definitions.Any(other => other != definition && other.Name == name))
                    MessageBox.Show(string.Format("Another alternative form is already named \"{0}\".", name), "Alternative Form",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                    definition.Name = name;
        }
        /// <summary>
        /// Removes the selected definition.
        /// </summary>
        public void Remove()
        {
            this.Definitions.Remove((AltFormDefinitionViewModel)this.SelectedItem);
        }
    }
}
