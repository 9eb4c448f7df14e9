/*
 * The title, text and date string of a platform notification.
 */
namespace IXVOFEN.Models
{
    public class Notifica
    {
        public string Titolo { get; set; }
        public string Testo { get; set; }
        public string Data { get; set; }
    }
}
