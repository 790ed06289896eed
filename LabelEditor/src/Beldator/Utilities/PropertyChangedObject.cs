using System.ComponentModel;
using System.Windows;

namespace Beldator.Utilities
{
    /// <summary>
    /// A DependencyObject that also reports every change of its dependency properties through
    /// INotifyPropertyChanged.
    /// </summary>
    public class PropertyChangedObject : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.Property.Name));
        }
    }
}
