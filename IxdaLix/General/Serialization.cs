/*
 * Reads and writes objects as XML with an XmlSerializer for their type. Reading skips
 * insignificant whitespace, so the indented files that Write produces read back, and content that
 * is not what the type expects surfaces as a FileFormatException holding the serializer's error.
 * Read and Write leave the stream open for the caller to dispose; Load and Save open the file.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IxdaLix.General
{
    /// <summary>
    /// Provides XML serialization of objects to streams and files.
    /// </summary>
    public static class Serialization
    {
        /// <exception cref="FileFormatException">The stream does not hold a valid T.</exception>
        public static T Read<T>(Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlReaderSettings settings = new XmlReaderSettings() { IgnoreWhitespace = true, IgnoreComments = true, CloseInput = false };
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                try
                {
                    return (T)serializer.Deserialize(reader);
                }
                catch (InvalidOperationException e)
                {
                    throw new FileFormatException(e.Message, e);
                }
            }
        }

        public static T Load<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return Read<T>(stream);
            }
        }

        public static void Write<T>(T value, Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                serializer.Serialize(writer, value);
            }
        }

        public static void Save<T>(T value, string path)
        {
            using (FileStream stream = File.Create(path))
            {
                Write(value, stream);
            }
        }

        /// <summary>
        /// Returns a deep copy made by writing the value and reading it back.
        /// </summary>
        public static T Clone<T>(T value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Write(value, stream);
                stream.Position = 0;
                return Read<T>(stream);
            }
        }

        public static void CopyTo(Stream source, Stream destination)
        {
            source.CopyTo(destination);
        }
    }
}
