/*
 * A model of unit with its description and commands. SQLite ignores the list and stores it as JSON
 * text through ListaComandiJson, and the list is never null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace IXVOFEN.Models
{
    public class Modello
    {
        public string Descrizione { get; set; }

        private List<Comando> _ListaComandi = new List<Comando>();
        [Ignore]
        public List<Comando> ListaComandi
        {
            get { return _ListaComandi; }
            // A null, as from JSON "null", becomes an empty list.
            set { _ListaComandi = value ?? new List<Comando>(); }
        }

        /// <summary>
        /// The column that holds ListaComandi in the database.
        /// </summary>
        [JsonIgnore]
        public string ListaComandiJson
        {
            get { return JsonConvert.SerializeObject(ListaComandi); }
            set { ListaComandi = JsonConvert.DeserializeObject<List<Comando>>(value); }
        }
    }
}
