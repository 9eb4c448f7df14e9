namespace IXVOFEN.Models
{
    /// <summary>
    /// A command of a model: SmsDaInviare is the SMS text, where "xxxx" stands for the unit's PIN.
    /// </summary>
    public class Comando : Base.BaseModel
    {
        private string _Descrizione;
        public string Descrizione
        {
            get { return _Descrizione; }
            set { _Descrizione = value; OnPropertyChanged("Descrizione"); }
        }
        private string _SmsDaInviare;
        public string SmsDaInviare
        {
            get { return _SmsDaInviare; }
            set { _SmsDaInviare = value; OnPropertyChanged("SmsDaInviare"); }
        }
        private bool _IsEnabled;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged("IsEnabled"); }
        }
        private bool _IsModificabile;
        public bool IsModificabile
        {
            get { return _IsModificabile; }
            set { _IsModificabile = value; OnPropertyChanged("IsModificabile"); }
        }
    }
}
