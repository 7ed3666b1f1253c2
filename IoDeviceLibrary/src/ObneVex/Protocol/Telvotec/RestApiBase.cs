using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ObneVex.Protocol.Telvotec
{
    /// <summary>
    /// Base of the objects of the Telvotec REST API: each is read from and written to a JSON
    /// hashtable one entry at a time, and tells its listeners when a property changes.
    /// </summary>
    [ComVisible(false)]
    public abstract class RestApiBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Hashtable ToHashtable()
        {
            Hashtable hashtable = new Hashtable();
            ToHashtable(hashtable);
            return hashtable;
        }

        public void FromHashtable(Hashtable hashtable)
        {
            foreach (DictionaryEntry entry in hashtable)
            {
                FromHashtable(entry);
            }
        }

        protected abstract void ToHashtable(Hashtable hashtable);

        protected abstract void FromHashtable(DictionaryEntry entry);

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
