/*
 * Holds a list of AlternativeFormKey objects and gives it custom XML serialization that keeps each
 * item's concrete type. Writing serializes each item with an XmlSerializer built for its runtime
 * type, so by default each element is named after that type. Reading reverses this by matching
 * element names against the types in the executing assembly that are assignable to
 * AlternativeFormKey, creating one through its parameterless constructor and letting the key read
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace LanguageCards.UI
{
    public class AlternativeFormKeyCollection : IXmlSerializable
    {
        public List<AlternativeFormKey> Items { get; private set; }

        public AlternativeFormKeyCollection() 
        {
            Items = new List<AlternativeFormKey>();
        }

        public AlternativeFormKeyCollection(IEnumerable<AlternativeFormKey> keys)
            : this()
        {
            Items.AddRange(keys);
        }

        /// <summary>
        /// Scans the executing assembly on every call; AlternativeFormKey itself is included
        /// because a type is assignable from itself.
        /// </summary>
        private static Type[] GetKeyTypes()
        {
            List<Type> types = new List<Type>();
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (typeof(AlternativeFormKey).IsAssignableFrom(type))
                    types.Add(type);
            }
            return types.ToArray();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            Items.Clear();
            // An empty element has no end tag, so reading stops after its start tag.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;
            Type[] keyTypes = GetKeyTypes();
            bool done = false;
            // Loops while the current element names a known key type; the first other name, such
            // as the closing tag, ends it.
            while(!done)
            {
                done = true;
                foreach (Type type in keyTypes)
                {
                    if (type.Name == reader.Name)
                    {
                        // Non-public constructors are accepted, so a key type need not expose a
                        // public parameterless one.
                        ConstructorInfo info = type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null);
                        AlternativeFormKey key = (AlternativeFormKey)info.Invoke(null);
                        // The key must consume its whole element so the reader rests on the next
                        // sibling for the next match.
                        key.ReadXml(reader);
                        Items.Add(key);
                        done = false;
                        break;
                    }
                }
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (AlternativeFormKey key in Items)
            {
                XmlSerializer serializer = new XmlSerializer(key.GetType());
                serializer.Serialize(writer, key);
            }
        }
    }
}
