/*
 * One row of a KeyValueList: a dictionary entry as an object with a key and a value that bindings
 * and templates can read. Setting Value raises PropertyChanged, which the list uses both to show a
 * value changed in the dictionary and to write back a value edited in the row.
 */
using System.ComponentModel;

namespace IxdaLix.Controls
{
    /// <summary>
    /// A non-generic key and value pair that reports changes of its value.
    /// </summary>
    public class KeyValuePair : INotifyPropertyChanged
    {
        private object value;

        public KeyValuePair(object key, object value)
        {
            Key = key;
            this.value = value;
        }

        public object Key { get; private set; }

        public object Value
        {
            get { return value; }
            set
            {
                if (Equals(this.value, value))
                    return;
                this.value = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
