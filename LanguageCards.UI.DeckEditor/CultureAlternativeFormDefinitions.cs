using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LanguageCards.UI.DeckEditor
{
    internal class CultureAlternativeFormDefinitions : IxdaLix.General.CultureSettings
    {
        public const string Filename = "CultureAlternativeFormDefinitions.xml";

        public List<String> Definitions { get; private set; }

        public CultureAlternativeFormDefinitions(System.Globalization.CultureInfo culture)
            : base(culture, Filename, System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForAssembly())
        {
            Definitions = new List<string>();
			foreach (var definition in this)
            {
                Definitions.Add(definition.Name);
            }
        }

        /// <summary>
        /// Copies the default definitions file to the user's isolated storage.
        /// </summary>
        public static void CopyDefaultToIsolatedStorage()
        {
            CopyDefaultToIsolatedStorage(Filename, Filename, System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForAssembly());
        }

        /// <summary>
        /// Assigns definitions to altFormDefinitions.
        /// </summary>
        /// <param name="enable"><code>true</code> if definitions should be enabled, <code>false</code> if they should be disabled.</param>
        /// <remarks>
        /// If some definitions from altFormDefinitions aren't listed in alternativeFormDefinitions, they're added there as enabled or 
        /// disabled based on the arg <see paramref="enable"/>.
        /// </remarks>
        public void MergeInto(IList<AltFormDefinitionViewModel> alternativeFormDefinitions, bool enable)
        {
            foreach (var alternativeFormDefinition in Definitions)
            {
                if (alternativeFormDefinitions.FirstOrDefault(altFormDefinition => altFormDefinition.Name == alternativeFormDefinition) == null)
                {
                    alternativeFormDefinitions.Add(new AltFormDefinitionViewModel() {Name = alternativeFormDefinition, IsEnabled = enable});
                }
            }
        }

        /// <summary>
        /// Assigns alternativeFormDefinitions to this;
        /// </summary>
        /// <param name="onlyEnabled">Indicates if only enabled definitions should be assigned.</param>
        public void MergeFrom(IList<AltFormDefinitionViewModel> alternativeFormDefinitions, bool onlyEnabled)
        {
            foreach (var alternativeFormDefinition in alternativeFormDefinitions)
            {
                if (!onlyEnabled || alternativeFormDefinition.IsEnabled)
                {
                    if (!Definitions.Contains(alternativeFormDefinition.Name))
                    {
                        Definitions.Add(alternativeFormDefinition.Name);
                    }
                }
            }
        }

        public void Save()
        {
            Clear();
            foreach (var altFormDefinition in Definitions)
            {
                SetValue<string>(altFormDefinition, null);
            }
            base.Save();
        }
    }

    public enum CardEditListDisplayMode
    {
        Cards,
        Grid
    }

    /// <summary>
    /// Direction for converting from/to cultural form to/from translation
    /// </summary>
    public enum CardTranslationDirection
    {
        /// <summary>
        /// Card translation isn't converted to/from cultural form, only the string that the user entered/typed is assigned.
        /// </summary> 
        DontTranslate,
        /// <summary>
        /// Considered translated already, there is some cultural word entered, translation is replaced with translated word.
        /// </summary>
        TranslationToWord,
        /// <summary>
        /// Considered translated already, it's a cultural word, and translation is written to CardTranslation.
        /// </summary>
        WordToTranslation
    }
}
