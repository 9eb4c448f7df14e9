using Newtonsoft.Json;
using SQLite;

namespace IXVOFEN.Models
{
    /// <summary>
    /// An alarm control unit, reached by SMS at Numero; its model's commands are stored with it,
    /// as edited for this unit.
    /// </summary>
    public class Dispositivo : Base.BaseModel
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Descrizione { get; set; }
        public string Numero { get; set; }
        public string PIN { get; set; }

        private Modello _Modello = new Modello();
        [Ignore]
        public Modello Modello
        {
            get { return _Modello; }
            set { _Modello = value; OnPropertyChanged("Modello"); }
        }

        /// <summary>
        /// The column that holds Modello, with its commands, in the database.
        /// </summary>
        public string ModelloJson
        {
            get { return JsonConvert.SerializeObject(Modello); }
            set { Modello = JsonConvert.DeserializeObject<Modello>(value); }
        }
    }
}
