/*
 * Two strings bound to the screen; each setter raises PropertyChanged with the property's name,
 * even when the value does not change.
 */
namespace IXVOFEN.Models
{
    /// <summary>
    /// The last reply of the unit and when it came.
    /// </summary>
    public class StatoCentrale : Base.BaseModel
    {
        private string _DescrizioneStatoCentrale;
        public string DescrizioneStatoCentrale
        {
            get { return _DescrizioneStatoCentrale; }
            set { _DescrizioneStatoCentrale = value; OnPropertyChanged("DescrizioneStatoCentrale"); }
        }
        /// <summary>
        /// Kept as text, in whatever form the caller gives it.
        /// </summary>
        private string _UltimoAggiornamentoStatoCentrale;
        public string UltimoAggiornamentoStatoCentrale
        {
            get { return _UltimoAggiornamentoStatoCentrale; }
            set { _UltimoAggiornamentoStatoCentrale = value; OnPropertyChanged("UltimoAggiornamentoStatoCentrale"); }
        }
    }
}
