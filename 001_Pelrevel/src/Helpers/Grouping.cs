/*
 * An ObservableCollection that also carries a grouping Key. The constructor adds items through the
 * protected Items list, which raises no change events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelrevel.Helpers
{


    public class Grouping<TK, T> : ObservableCollection<T>
    {
        public TK Key { get; private set; }
        public Grouping(TK key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
