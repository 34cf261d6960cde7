using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;

namespace IxdaLix.General
{
    /// <summary>
    /// Represents a row in a delimited text file.
    /// </summary>
public class DelimitedRow
    {
        #region Constructors

        public DelimitedRow(string[] values)
        {
            // The wrapper is a live view over values, so it can be created before the values are
            // added and still shows them.
            readOnlyValues = new ReadOnlyCollection<string>(this.values);
            this.values.AddRange(values);
        }

        #endregion // Constructors

        #region Properties

        public IList<string> Values { get { return readOnlyValues; } }

        #endregion // Properties

        #region Fields
        readonly List<string> values = new List<string>();
        readonly ReadOnlyCollection<string> readOnlyValues;
        #endregion // Fields
    }




    /// <summary>
    /// Provides an interface to a comma or tab-delimited text file.
    /// </summary>
public class DelimitedValues
    {
        #region Constructors

        public DelimitedValues(Delimiter delimiter, TextReader reader)
        {
            // Callers see the rows only through this read-only view; Read is what fills the
            // underlying list.
            readOnlyRows = new ReadOnlyCollection<DelimitedRow>(rows);

            Read(reader, delimiter);
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Any enum value other than Comma or Tab, including an integer cast to Delimiter, throws.
        /// </summary>
        protected static char GetDelimiterChar(Delimiter delimiter)
        {
            switch (delimiter)
            {
                case Delimiter.Comma: return ',';
                case Delimiter.Tab: return '\t';
            }
            throw new ArgumentOutOfRangeException("delimiter");
        }

        protected void Read(TextReader reader, Delimiter delimiter)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Ignore lines that start with /* or end with */.
                if (line.StartsWith("/*") || line.EndsWith("*/"))
                    continue;
                // Fields are split at every delimiter with no quote handling, so the line a,"b,c"
                // yields three fields, not two.
                string[] values = line.Split(GetDelimiterChar(delimiter));
                // Validate the number of fields.
                if (rows.Count > 0 && values.Length != rows[rows.Count-1].Values.Count)
                    throw new FileFormatException("The rows in the file have unequal numbers of fields.");
                rows.Add(new DelimitedRow(values));
            }
        }

        #endregion // Methods

        #region Properties

        public IList<DelimitedRow> Rows { get { return readOnlyRows; } }

        #endregion // Properties

        #region Fields
        readonly List<DelimitedRow> rows = new List<DelimitedRow>();
        readonly ReadOnlyCollection<DelimitedRow> readOnlyRows;
        #endregion // Fields
    }
}
