/*
 * Exercises the IxdaLix.General helpers through xUnit facts: per-culture settings saved to
 * isolated storage and read back, loading of a malformed XML file, delimited text parsing, the
 * change events of an observable dictionary, and a reference list written to a stream and read
 * back. Each fact builds its own input. The two facts that write files delete them in a finally
 * block, so a failed assertion still cleans up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using IxdaLix.General;
using Xunit;

namespace LanguageCards.Tests
{
    public class IxdaLixTests
    {
        [Fact]
        public void CultureSettings_SavedAndLoadedBack_FallBackToInvariantGroup()
        {
            // Kept in the user's isolated storage, as the deck editor keeps its definitions.
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly();
            // A fresh GUID in the name keeps repeated or parallel runs from reading each other's
            // leftover settings file.
            string filename = "IxdaLixTests-" + Guid.NewGuid().ToString("N") + ".xml";
            try
            {
                // With a null culture the first two values go to the group with no culture, the
                // second holding a null string; setting Culture to French then sends FontFamily to
                // a French group, so one saved file carries both groups.
                var settings = new CultureSettings(null, filename, store);
                settings.SetValue("FontSize", 12.5);
                settings.SetValue<string>("Plural", null);
                settings.Culture = CultureInfo.GetCultureInfo("fr");
                settings.SetValue("FontFamily", "Arial");
                settings.Save();

                var loaded = new CultureSettings(CultureInfo.GetCultureInfo("fr"), filename, store);
                Assert.Equal("Arial", loaded.GetValue<string>("FontFamily"));
                // FontSize was stored only in the group with no culture, so reading it through the
                // French settings shows lookup falling back to that group.
                Assert.Equal(12.5, loaded.GetValue<double>("FontSize"));
                // Enumeration yields only the French group's own entries, not the ones reached by
                // fallback.
                Assert.Equal(new[] { "FontFamily" }, EnumerateNames(loaded));

                var other = new CultureSettings(CultureInfo.GetCultureInfo("de"), filename, store);
                // There is no German group, and FontFamily was set only for French, so it is not
                // found.
                Assert.Null(other.GetValue<string>("FontFamily"));
                // A setting saved with a null value still counts as present.
                Assert.True(other.HasValue("Plural", typeof(string), false));
                // With no German group, enumeration lists the entries of the group with no
                // culture.
                Assert.Equal(new[] { "FontSize", "Plural" }, EnumerateNames(other));
            }
            finally
            {
                // Runs even when an assertion fails, so the isolated store keeps no test files.
                store.DeleteFile(filename);
            }
        }

        /// <summary>
        /// Collects names in enumeration order, so the assertions compare both content and order.
        /// </summary>
        private static List<string> EnumerateNames(CultureSettings settings)
        {
            var names = new List<string>();
            foreach (var setting in settings)
                names.Add(setting.Name);
            return names;
        }

        [Fact]
        public void Serialization_MalformedFile_ThrowsFileFormatException()
        {
            string path = Path.GetTempFileName();
            try
            {
                // The XML is cut off inside the Culture element, so reading fails partway through
                // a group.
                File.WriteAllText(path, "<ArrayOfCultureSettingsGroup><CultureSettingsGroup><Culture>fr");
                // The underlying parse error is kept as the inner exception of the
                // FileFormatException.
                var error = Assert.Throws<FileFormatException>(() => Serialization.Load<List<CultureSettingsGroup>>(path));
                Assert.NotNull(error.InnerException);
                // CultureSettings starts empty instead of failing on such a file.
                Assert.False(new CultureSettings(null, path, null).Load());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DelimitedValues_ParsesRowsAndSkipsComments()
        {
            var values = new DelimitedValues(Delimiter.Tab, new StringReader("/* header */\nchat\tcat\nchien\tdog\n"));
            Assert.Equal(2, values.Rows.Count);
            Assert.Equal(new[] { "chien", "dog" }, values.Rows[1].Values);
        }

        [Fact]
        public void DelimitedValues_UnequalFields_ThrowsFileFormatException()
        {
            // The second row has three fields against two in the first, and the mismatch throws in
            // the constructor.
            Assert.Throws<FileFormatException>(() => new DelimitedValues(Delimiter.Comma, new StringReader("a,b\nc,d,e\n")));
        }

        [Fact]
        public void ObservableDictionary_ReportsEachChange()
        {
            var dictionary = new ObservableDictionary<string, int>();
            var events = new List<string>();
            dictionary.DictionaryChanged += (sender, e) => events.Add(string.Format("{0} {1} {2}", e.Action,
                e.NewItem.HasValue ? e.NewItem.Value.Key + "=" + e.NewItem.Value.Value : "-",
                e.OldItem.HasValue ? e.OldItem.Value.Key + "=" + e.OldItem.Value.Value : "-"));

            dictionary.Add("a", 1);
            // Assigning an existing key through the indexer reports Replace with both the new and
            // the old pair, while assigning a new key below reports Add.
            dictionary["a"] = 2;
            dictionary["b"] = 3;
            dictionary.Remove("a");
            // Removing an absent key raises no event, so the expected list holds only one Remove.
            dictionary.Remove("missing");
            // Clear reports Reset with neither a new nor an old item.
            dictionary.Clear();

            Assert.Equal(new[] { "Add a=1 -", "Replace a=2 a=1", "Add b=3 -", "Remove - a=2", "Reset - -" }, events);
        }

        [Fact]
        public void ReferenceList_WrittenAndReadBack()
        {
            var cards = new List<string> { "chat", "chien", "oiseau" };
            var list = new ReferenceList<string>(cards);
            list.Dereferenced.Add("oiseau");
            list.Dereferenced.Add("chat");

            var stream = new MemoryStream();
            Serialization.Write(list, stream);
            // Rewinds the stream so Read starts at the first written byte.
            stream.Position = 0;
            var read = Serialization.Read<ReferenceList<string>>(stream);
            // The read list is given the same cards again before Dereferenced is read; the
            // assertion checks that the order of addition, oiseau before chat, survives the round
            // trip.
            read.ReferencedList = cards;

            Assert.Equal(new[] { "oiseau", "chat" }, read.Dereferenced);
        }
    }
}
