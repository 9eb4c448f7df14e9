using System;

namespace IXVOFEN.Views
{
    /// <summary>
    /// An entry of the menu; TargetType is the page that RootPage opens for it.
    /// </summary>
    public class RootPageMenuItem : Base.BaseModel
    {
        public int Id { get; set; }

        private string _Titolo;
        public string Titolo
        {
            get { return _Titolo; }
            set { _Titolo = value; OnPropertyChanged("Titolo"); }
        }

        public string Icona { get; set; }

        public Type TargetType { get; set; } = typeof(HomePage);
    }
}
