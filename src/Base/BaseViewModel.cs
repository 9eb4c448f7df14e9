/*
 * Title, Icon and IsVisible for view models; each setter raises PropertyChanged with the
 * property's name, even when the value does not change.
 */
namespace IXVOFEN.Base
{
    public class BaseViewModel : BaseModel
    {
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; OnPropertyChanged("Title"); }
        }
        private string _Icon;
        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; OnPropertyChanged("Icon"); }
        }
        private bool _IsVisible;
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { _IsVisible = value; OnPropertyChanged("IsVisible"); }
        }
    }
}
