/*
 * Holds the device list, the model catalogue and the control-unit status for binding, and reads
 * and writes them through the shared App.db store. Each save or delete reloads the device list,
 * which also recomputes the list view height. Models come either from local storage or from a
 * server download, which is then saved locally and is also wrapped in a pull-to-refresh command.
 * InAttesaDiRispostaCentrale polls the MessaggioRicevuto flag, so a caller can wait for a reply
 * after sending a command.
 */
using IXVOFEN.Models;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using IXVOFEN.Interfaces;
using IXVOFEN.Views;
using System.Net.Http;
using Newtonsoft.Json;
using IXVOFEN.Data;
using IXVOFEN.Extensions;

namespace IXVOFEN.ViewModels
{
    public class DispositiviViewModel : Base.BaseViewModel
    {
        #region PROPERTIES
        private Dispositivo _Dispositivo;
        public Dispositivo Dispositivo
        {
            get { return _Dispositivo; }
            set { _Dispositivo = value; OnPropertyChanged("Dispositivo"); }
        }
        private List<Dispositivo> _ListaDispositivi = new List<Dispositivo>();
        public List<Dispositivo> ListaDispositivi
        {
            // Every read returns a new copy sorted by Descrizione, so items added to or removed
            // from the returned list never reach the stored field.
            get { return _ListaDispositivi.OrderBy(d => d.Descrizione).ToList(); }
            set { _ListaDispositivi = value; OnPropertyChanged("ListaDispositivi"); }
        }
        public void GetDispositivi()
        {
            try
            {
                ListaDispositivi = App.db.GetDispositivi();
                // Each row gets 55 units, so 4 devices give a height of 220; Count reads the
                // property again and so sorts a second copy.
                AltezzaListViewDispositivi = 55 * ListaDispositivi.Count();

            }
            catch (Exception ex)
            {
                // Failures are rethrown as a plain Exception that carries only the message, so the
                // original type and stack trace are not passed on, here and in the methods below.
                throw new Exception(ex.Message);
            }
        }
        public void SalvaDispositivo()
        {
            try
            {
                // The ID returned by the store is written back into the current device before the
                // list is reloaded.
                Dispositivo.ID = App.db.SalvaDispositivo(Dispositivo);
                GetDispositivi();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        public void CancellaDispositivo()
        {
            try
            {
                // The device's ID is set to whatever the store's delete call returns, and then the
                // list is reloaded.
                Dispositivo.ID = App.db.CancellaDispositivo(Dispositivo);
                GetDispositivi();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        private int _AltezzaListViewDispositivi;
        public int AltezzaListViewDispositivi
        {
            get { return _AltezzaListViewDispositivi; }
            set { _AltezzaListViewDispositivi = value; OnPropertyChanged("AltezzaListViewDispositivi"); }
        }
        private List<Modello> _ListaModelli;
        public List<Modello> ListaModelli
        {
            get { return _ListaModelli; }
            set { _ListaModelli = value; OnPropertyChanged("ListaModelli"); }
        }
        public void GetModelliDaSQLite()
        {
            try
            {
                ListaModelli = App.db.GetModelli();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        public async Task<bool> GetModelliDaServer(string uri)
        {
            try
            {
                // The downloaded models are bound first and then passed to SalvaListaModelli for
                // local storage.
                ListaModelli = await new Servizi().GetModelli(uri);
                App.db.SalvaListaModelli(ListaModelli);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            // The method reaches this line only when both steps succeed; any failure throws
            // instead, so it never returns false.
            return true;
        }
        public bool CheckAppAttivata()
        {
            try
            {
                return App.db.GetVG().appAttivata;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #region REFRESH LIST
        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        public ICommand RefreshListaModelliCommand
        {
            get
            {
                // Each read of the property builds a new Command, which raises IsRefreshing around
                // the download and shows a HUD while it runs.
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    try
                    {
                        using (new HUD("Download in corso..."))
                        {
                            await GetModelliDaServer(VariabiliGlobali.urlDownloadModelli);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed download is shown as a toast; the reset below still runs.
                        ex.Message.ToToast();
                    }
                    IsRefreshing = false;
                });
            }
        }
        #endregion
        #region STATO CENTRALE
        private StatoCentrale _StatoCentrale = new StatoCentrale();
        public StatoCentrale StatoCentrale
        {
            get { return _StatoCentrale; }
            set { _StatoCentrale = value; OnPropertyChanged("StatoCentrale"); }
        }
        private bool _MessaggioRicevuto;
        public bool MessaggioRicevuto
        {
            get { return _MessaggioRicevuto; }
            set { _MessaggioRicevuto = value; OnPropertyChanged("MessaggioRicevuto"); }
        }
        private bool _InRichiesta;
        public bool InRichiesta
        {
            get { return _InRichiesta; }
            set { _InRichiesta = value; OnPropertyChanged("InRichiesta"); }
        }
        public async Task<bool> InAttesaDiRispostaCentrale()
        {
            InRichiesta = true;
            MessaggioRicevuto = false;
            // Clears the previous status text so that only the waiting message is shown.
            StatoCentrale.UltimoAggiornamentoStatoCentrale = "";
            StatoCentrale.DescrizioneStatoCentrale = "In attesa di risposta dalla centrale...";
            var count = 0;
            var maxCount = 30;
            // Checks the flag once a second; because count starts at 0 and the bound is inclusive,
            // up to 31 delays run, about 31 seconds, unless MessaggioRicevuto turns true during a
            // delay.
            while (!MessaggioRicevuto && count <= maxCount)
            {
                await Task.Delay(1000);
                count++;
            }
            InRichiesta = false;
            // True means a reply was flagged before the time ran out; InRichiesta is cleared on
            // either outcome.
            return MessaggioRicevuto;
        }
        #endregion
        #endregion
        #region CONSTRUCTOR
        public DispositiviViewModel()
        {
        }
        #endregion
    }
}
