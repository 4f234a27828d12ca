using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Pelrevel.Helpers
{
    /// <summary>
    /// Base for bindable models. It adds no public properties, so SQLite entities deriving from it
    /// get no extra columns.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
