using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace NorvaVan
{
    /// <summary>
    /// The board's clip tiles, newest first, as the ClipPanel list shows them.
    /// </summary>
    public class ClipControlCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Tells the list that every item changed, so it lays out its items again and the
        /// virtualized tiles are made anew.
        /// </summary>
        public void RedoVirtualization()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
