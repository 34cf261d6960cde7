/*
 * Records a snapshot of every property value in a settings object when constructed. Restore later
 * writes those values back by name into a settings object, overwriting whatever changed since the
 * snapshot.
 */
using System.Collections.Generic;
using System.Configuration;

namespace IxdaLix.General
{
    /// <summary>
    /// Implements a cache for application settings.
    /// </summary>
public class SettingsCache
    {
        #region Constructors

        public SettingsCache(SettingsBase settings)
        {
            Load(settings);
        }

        #endregion // Constructors

        #region Methods

        private void Load(SettingsBase settings)
        {
            // Keys are property names, so each name is stored once.
            foreach (SettingsPropertyValue value in settings.PropertyValues)
                this.settings.Add(value.Name, value.PropertyValue);
        }

        /// <summary>
        /// Restores this cache to a set of application settings.
        /// </summary>
        public void Restore(SettingsBase settings)
        {
            // Every cached name is written back, so the target is expected to define each of them.
            foreach (KeyValuePair<string, object> setting in this.settings)
                settings[setting.Key] = setting.Value;
        }

        #endregion // Methods

        #region Fields
        Dictionary<string, object> settings = new Dictionary<string, object>();
        #endregion Fields
    }
}
