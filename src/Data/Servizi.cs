using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IXVOFEN.Models;
using Newtonsoft.Json;

namespace IXVOFEN.Data
{
    public class Servizi
    {
        /// <summary>
        /// Downloads the list of models, with their commands, from the models server.
        /// </summary>
        public async Task<List<Modello>> GetModelli(string uri)
        {
            using (var client = new HttpClient())
            {
                var json = await client.GetStringAsync(uri);
                return JsonConvert.DeserializeObject<List<Modello>>(json);
            }
        }
    }
}
