/*
 * Base of the view models: Set stores the value and always raises PropertyChanged, naming the
 * calling property, even when the value has not changed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RenleDex.Forms.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            OnPropertyChanged(name);
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
