using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SeldaZa.ComponentModel
{
    /// <summary>
    /// Base of the models that tell their property changes through <see cref="INotifyPropertyChanged"/>.
    /// </summary>
    public abstract class ObservableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property (by default the calling one).
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property when its value has changed.
        /// </summary>
        protected virtual void OnPropertyChanged(object oldValue = null, object newValue = null, [CallerMemberName]string propertyName = null)
        {
            if (!Equals(oldValue, newValue))
                OnPropertyChanged(propertyName);
        }
    }
}
