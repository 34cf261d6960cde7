/*
 * Stores typed, named settings per culture and saves them as XML in a plain file or in isolated
 * storage. CultureSettings keeps a list of CultureSettingsGroup, one per culture, and each group
 * holds CultureSetting entries keyed by name and type. Reads look in the current culture's group
 * first and then in the invariant group. Writes always go to the current culture's group, creating
 * it if needed. The constructor loads at once; Save must be called for changes to persist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;
using System.Windows.Markup;
using IxdaLix.General;
using IxdaLix.Dialogs;

namespace IxdaLix.General
{
    /// <summary>
    /// One named, typed value. It writes its own XML so that the type name travels with the value
    /// and the value can be rebuilt on reading.
    /// </summary>
    public class CultureSetting : ICultureSetting, IXmlSerializable
    {
        public string Name { get; private set; }
        public Type Type { get; private set; }

        /// <summary>
        /// The type is stored by its assembly-qualified name, so reading restores it through
        /// Type.GetType.
        /// </summary>
        private string TypeName
        {
            get
            {
                return Type.AssemblyQualifiedName;
            }
            set
            {
                Type = Type.GetType(value);
            }
        }

        public object Value { get; set; }

        /// <summary>
        /// The flag lives in a static set keyed by setting name, not on the instance. Changing it
        /// affects every setting with that name in every group and culture.
        /// </summary>
        public bool SerializeAsXml
        {
            get
            {
                return settingsToSerializeAsXml.Contains(Name);
            }
            set
            {
                if (SerializeAsXml != value)
                {
                    if (value)
                    {
                        settingsToSerializeAsXml.Add(Name);
                    }
                    else
                    {
                        settingsToSerializeAsXml.Remove(Name);
                    }
                }
            }
        }

        public CultureSetting()
        {
        }

        public CultureSetting(string name, Type type)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            Name = name;
            Type = type;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The order matters: Name must be read before SerializeAsXml is checked, and Type
            // before a converter or serializer is built. This method expects the wrapping
            // CultureSetting element, while WriteXml writes only the inner content and leaves the
            // wrapper to its caller.
            reader.ReadStartElement("CultureSetting");
            Name = reader.ReadElementString("Name");
            TypeName = reader.ReadElementString("Type");
            // The Value element is optional because WriteXml leaves it out when the value is null.
            // In that case Value stays null.
            if (reader.Name == "Value")
            {
                reader.ReadStartElement("Value");
                if (SerializeAsXml)
                {
                    XmlSerializer valueSerializer = new XmlSerializer(Type);
                    Value = valueSerializer.Deserialize(reader);
                }
                else
                {
                    // Simple values are held as text in the invariant culture, so a double such as
                    // 1.5 reads back the same whatever the current culture is.
                    Value = TypeDescriptor.GetConverter(Type).ConvertFromInvariantString(reader.ReadString());
                }
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Type", TypeName);
            if (Value != null)
            {
                writer.WriteStartElement("Value");
                if (SerializeAsXml)
                {
                    XmlSerializer valueSerializer = new XmlSerializer(Type);
                    valueSerializer.Serialize(writer, Value);
                }
                else
                {
                    // The converter is looked up from the runtime value, while reading uses the
                    // declared Type. Both are the same for values stored through SetValue with a
                    // matching type.
                    string valueStr = TypeDescriptor.GetConverter(Value).ConvertToInvariantString(Value);
                    writer.WriteString(valueStr);
                }
                writer.WriteEndElement();
            }
        }

        private static readonly HashSet<string> settingsToSerializeAsXml = new HashSet<string>();

        /// <summary>
        /// Registers a name for nested XML serialization rather than plain converter text. The type
        /// argument is not consulted, and registering the same name again has no effect.
        /// </summary>
        public static void RegisterSerializeAsXml(string name, Type type)
        {
            if (!settingsToSerializeAsXml.Contains(name))
            {
                settingsToSerializeAsXml.Add(name);
            }
        }
    }

    /// <summary>
    /// Settings for one culture. The culture is serialized through CultureName, and Culture itself
    /// is excluded from XML.
    /// </summary>
    public class CultureSettingsGroup
    {
        private CultureInfo culture = CultureInfo.InvariantCulture;
        private List<CultureSetting> settings = new List<CultureSetting>();

        public CultureSettingsGroup()
        {
        }

        public CultureSettingsGroup(CultureInfo culture)
        {
            Culture = culture;
        }

        [XmlElement("Culture")]
        public string CultureName
        {
            get { return culture.Name; }
            // Assigning a name creates a new CultureInfo. An empty name gives the invariant
            // culture, which is what the getter returns for it.
            set { culture = new CultureInfo(value); }
        }

        [XmlIgnore]
        public CultureInfo Culture
        {
            get { return culture; }
            set { culture = value; }
        }

        public List<CultureSetting> Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// A setting matches only on both name and exact type, so "Size" stored as int and "Size"
        /// stored as double are separate entries.
        /// </summary>
        public CultureSetting Find(string name, Type type)
        {
            return Settings.FirstOrDefault(
                cultureSetting => cultureSetting.Name == name && cultureSetting.Type == type);
        }
    }

    public class CultureSettings
    {
        private List<CultureSettingsGroup> groups = new List<CultureSettingsGroup>();

        private CultureInfo culture;
        private string filename;
        private IsolatedStorageFile isolatedStorageFile;

        public CultureSettings(CultureInfo culture, string filename, IsolatedStorageFile isolatedStorageFile)
        {
            // A null culture is replaced by the invariant culture, so CurrentGroup never has to
            // match null.
            this.culture = culture != null ? culture : CultureInfo.InvariantCulture;
            this.filename = filename;
            this.isolatedStorageFile = isolatedStorageFile;
            Load();
        }

        /// <summary>
        /// Returns true only when a file existed and was read. On a caught I/O or format error it
        /// returns false and keeps the groups it already had, which after construction is an empty
        /// list. Other exceptions propagate.
        /// </summary>
        public bool Load()
        {
            try
            {
                if (isolatedStorageFile != null)
                {
                    // GetFileNames with the exact name serves as an existence check inside the
                    // isolated store.
                    if (isolatedStorageFile.GetFileNames(filename).Length > 0)
                    {
                        using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(filename, FileMode.Open, isolatedStorageFile))
                        {
                            groups = Serialization.Read<List<CultureSettingsGroup>>(isoStream);
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (File.Exists(filename))
                {
                    groups = Serialization.Load<List<CultureSettingsGroup>>(filename);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (FileFormatException)
            {
                return false;
            }
        }

        private void SaveTo(string filename, IsolatedStorageFile isolatedStorageFile)
        {
            try
            {
                if (isolatedStorageFile != null)
                {
                    // FileMode.Create replaces any earlier file, so each save writes every group
                    // in full.
                    using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(filename, FileMode.Create, isolatedStorageFile))
                    {
                        Serialization.Write(groups, isoStream);
                    }
                }
                else
                {
                    Serialization.Save(groups, filename);
                }
            }
            catch (IOException error)
            {
                // Write errors are shown to the user instead of being thrown, so Save gives the
                // caller no sign of failure.
                Dialogs.Dialogs.ShowException(error);
            }
        }

        public void Save()
        {
            SaveTo(filename, isolatedStorageFile);
        }

        public CultureInfo Culture
        {
            get { return culture; }
            set { culture = (value != null ? value : System.Globalization.CultureInfo.InvariantCulture); }
        }

        private CultureSettingsGroup InvariantGroup
        {
            // This returns the first group whose culture is invariant. When the current culture is
            // itself invariant, this is the same group as CurrentGroup.
            get { return groups.Where(settingsGroup => settingsGroup.Culture.Equals(CultureInfo.InvariantCulture)).FirstOrDefault(); }
        }

        private CultureSettingsGroup CurrentGroup
        {
            get
            {
                return groups.Where(settingsGroup => settingsGroup.Culture.Equals(Culture)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Example: with Culture de-DE, a lookup for ("Width", int) checks the de-DE group first
        /// and, unless onlyThisCulture is set, then the invariant group. It returns null if neither
        /// group has the entry.
        /// </summary>
        private CultureSetting Find(string name, Type type, bool onlyThisCulture)
        {
            CultureSetting cultureSetting = null;
            if (CurrentGroup != null)
            {
                cultureSetting = CurrentGroup.Find(name, type);
            }
            if (!onlyThisCulture && cultureSetting == null && InvariantGroup != null)
            {
                cultureSetting = InvariantGroup.Find(name, type);
            }
            return cultureSetting;
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            CultureSetting cultureSetting = Find(name, typeof(T), false);

            // Because Find matches the exact type typeof(T), the assignability check always passes
            // for a found setting. A null stored value falls back to defaultValue.
            if (cultureSetting != null && typeof(T).IsAssignableFrom(cultureSetting.Type) && cultureSetting.Value != null)
            {
                return (T)cultureSetting.Value;
            }
            return defaultValue;
        }

        public T GetValue<T>(string name)
        {
            return GetValue(name, default(T));
        }

        /// <summary>
        /// The value always goes into the current culture's group and never into the invariant
        /// fallback. For example, SetValue("Width", 5) under fr-FR creates an fr-FR group if needed
        /// and leaves the invariant "Width" unchanged.
        /// </summary>
        public void SetValue<T>(string name, T value)
        {
            CultureSettingsGroup group = CurrentGroup;
            if (group == null)
            {
                group = new CultureSettingsGroup(Culture);
                groups.Add(group);
            }
            CultureSetting cultureSetting = group.Find(name, typeof(T));
            if (cultureSetting == null)
            {
                cultureSetting = new CultureSetting(name, typeof(T));
                group.Settings.Add(cultureSetting);
            }
            cultureSetting.Value = value;
        }

        public bool HasValue(string name, Type type, bool onlyThisCulture)
        {
            return Find(name, type, onlyThisCulture) != null;
        }

        /// <summary>
        /// Removes only the current culture's settings and keeps the empty group, so later reads
        /// fall through to the invariant group.
        /// </summary>
        public void Clear()
        {
            if (CurrentGroup != null)
            {
                CurrentGroup.Settings.Clear();
            }
        }

        /// <summary>
        /// Seeds isolated storage from a default file next to the executing assembly, but only when
        /// the target does not exist yet. It returns true only if the copy was made; a missing
        /// default, an existing target or an I/O error gives false.
        /// </summary>
        public static bool CopyDefaultToIsolatedStorage(string defaultFilename, string isolatedStorageFilename, IsolatedStorageFile isolatedStorageFile)
        {
            if (isolatedStorageFile.GetFileNames(isolatedStorageFilename).Length == 0)
            {
                defaultFilename = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    defaultFilename);
                if (File.Exists(defaultFilename))
                {
                    try
                    {
                        using (FileStream defaultStream = File.OpenRead(defaultFilename))
                        {
                            // CreateNew throws if the target appeared after the check above; the
                            // IOException handler below turns that into false.
                            using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(isolatedStorageFilename, FileMode.CreateNew, isolatedStorageFile))
                            {
                                Serialization.CopyTo(defaultStream, isoStream);
                            }
                        }
                        return true;
                    }
                    catch (IOException)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This enumerates one group only: the current culture's group if it exists, otherwise the
        /// invariant group, otherwise nothing. Entries are not merged across cultures.
        /// </summary>
        public IEnumerator<ICultureSetting> GetEnumerator()
        {
            if (CurrentGroup != null)
            {
                return CurrentGroup.Settings.Cast<ICultureSetting>().GetEnumerator();
            }
            else if (InvariantGroup != null)
            {
                return InvariantGroup.Settings.Cast<ICultureSetting>().GetEnumerator();
            }
            else
            {
                return new List<ICultureSetting>().GetEnumerator();
            }
        }
    }
}
