using System.ComponentModel;

namespace IXVOFEN.Base
{
    /// <summary>
    /// Raises PropertyChanged, so the pages bound to a model or view model show its changes.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
