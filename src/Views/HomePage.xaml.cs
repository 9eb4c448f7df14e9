/*
 * Shows the device list from the shared global view model and lets the user open, add, edit or
 * delete a device by setting that model's Dispositivo before navigating. The constructor also
 * subscribes to incoming SMS through the dependency service, and a static field keeps only the
 * newest page subscribed. A reply from the selected device's number updates the shared status and
 * then raises a notification or opens the status page. A hidden tap counter rebuilds the database
 * after ten quick taps.
 */
using System;
using System.Linq;
using IXVOFEN.Base;
using IXVOFEN.Extensions;
using IXVOFEN.Interfaces;
using IXVOFEN.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXVOFEN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage
    {
        #region Variables

        /// <summary>
        /// Same instance as VariabiliGlobali.MyDispositiviViewModelGlobal, so the Dispositivo set
        /// here is the one the SMS handler and the pushed pages see through the globals.
        /// </summary>
        private ViewModels.DispositiviViewModel ViewModel;

        private RootPage root;

        /// <summary>
        /// LastTap null means no tap series is running, so the next tap is accepted whatever its
        /// timing.
        /// </summary>
        private DateTime? LastTap = null;
        private int NumberOfTaps = 1;
        private const int NumberOfTapsRequired = 10;
        private const int ToleranceInMs = 1000;

        /// <summary>
        /// The home page that receives the incoming SMS: only the newest one, so a reply is
        /// handled once.
        /// </summary>
        private static HomePage paginaInAscolto;

        #endregion

        #region Constructors
        public HomePage(RootPage root = null)
        {
            InitializeComponent();

            this.root = root;
            BindingContext = ViewModel = VariabiliGlobali.MyDispositiviViewModelGlobal;
            InizializzaPagina();            

            // The previous page's handler is removed before this one is added, so one SMS never
            // runs two handlers.
            var sms = DependencyService.Get<IIncomingMessageReceiver>();
            if (paginaInAscolto != null)
                sms.IncomingMessageReceived -= paginaInAscolto.OnIncomingMessageReceived;
            sms.IncomingMessageReceived += OnIncomingMessageReceived;
            paginaInAscolto = this;
        }
        #endregion

        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A stack of one means this page is the root, so back asks to close the app instead of
            // popping.
            if (Navigation.NavigationStack.Count == 1)
            {
                //sono nella home: chiusura app
                ChiudiApp(null, null);
            }
            else
            {
                Navigation.PopAsync();
            }

            // Returning true consumes the back press, so the platform never closes the app without
            // the confirmation.
            return true;
        }
        #endregion

        public async void ChiudiApp(object sender, EventArgs e)
        {
            if (await DisplayAlert("Uscita", "Vuoi veramente uscire dall'app?", "Sì", "No"))
            {
                ICloseApp closeApp = DependencyService.Get<ICloseApp>();

                // Get returns null when no platform implementation is registered; the app then
                // stays open.
                if (closeApp != null)
                {
                    closeApp.ChiudiApp();
                }
            }
        }

        private void InizializzaPagina()
        {
            try
            {
                ViewModel.GetDispositivi();

                // InizializzaPagina runs only from the constructor, so the handler is attached
                // once per page instance.
                ListViewDispositivi.ItemSelected += async (sender, e) =>
                {
                    if (ListViewDispositivi.SelectedItem == null)
                        return;
                    
                    ViewModel.Dispositivo = ListViewDispositivi.SelectedItem as Dispositivo;
                    // Clearing the selection lets the same row be tapped again; it raises
                    // ItemSelected with null, which the guard above ignores.
                    ListViewDispositivi.SelectedItem = null;

                    // A device whose model has no commands is not opened.
                    if (ViewModel.Dispositivo.Modello.ListaComandi.Count == 0)
                    {
                        "Imposta i comandi per questo dispositivo prima di proseguire!!".ToToast();
                        return;
                    }

                    var statoCentralePage = new StatoCentralePage(false);
                    await Navigation.PushAsync(statoCentralePage);
                };
            }
            catch (Exception ex)
            {
                ex.Message.ToToast();
            }
        }

        private async void OnAggiungiDispositivo(object sender, EventArgs args)
        {
            try
            {
                // The edit page takes no argument, so the device travels through the shared view
                // model; a new empty Dispositivo is what distinguishes adding from editing.
                ViewModel.Dispositivo = new Dispositivo();                

                await Navigation.PushAsync(new InserisciModificaDispositivo());
            }
            catch (Exception ex)
            {
                ex.Message.ToToast();
            }
        }

        private async void OnModificaDispositivo(object sender, EventArgs args)
        {
            try
            {
                MenuItem mi = sender as MenuItem;

                // A context-menu MenuItem carries the tapped row's item as its BindingContext.
                ViewModel.Dispositivo = mi.BindingContext as Dispositivo;

                await Navigation.PushAsync(new InserisciModificaDispositivo());
            }
            catch (Exception ex)
            {
                ex.Message.ToToast();
            }
        }

        private async void OnCancellaDispositivo(object sender, EventArgs args)
        {
            try
            {
                MenuItem mi = sender as MenuItem;

                ViewModel.Dispositivo = mi.BindingContext as Dispositivo;

                if (await DisplayAlert("Cancellazione", "Vuoi veramente cancellare " + ViewModel.Dispositivo.Descrizione + "?", "Sì", "No"))
                {                    
                    ViewModel.CancellaDispositivo();

                    "Dispositivo cancellato".ToToast();
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToToast();
            }
        }        

        void OnIncomingMessageReceived(object sender, IncomingMessageEventArgs e)
        {
            // The event may come from a non-UI thread, so all work is marshalled to the main
            // thread before touching bindings or navigation.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Only the currently selected device is matched, and by Contains rather than
                // equality, so a sender such as "+393331234567" still matches a stored
                // "3331234567".
                if (e.MessaggioInEntrata.Mittente.Contains(VariabiliGlobali.MyDispositiviViewModelGlobal.Dispositivo.Numero))
                {
                    VariabiliGlobali.MyDispositiviViewModelGlobal.MessaggioRicevuto = true;
                    VariabiliGlobali.MyDispositiviViewModelGlobal.IsVisible = true;

                    string statoCentrale = e.MessaggioInEntrata.TestoMessaggio;
                        
                    VariabiliGlobali.MyDispositiviViewModelGlobal.StatoCentrale.DescrizioneStatoCentrale = statoCentrale;
                    VariabiliGlobali.MyDispositiviViewModelGlobal.StatoCentrale.UltimoAggiornamentoStatoCentrale = e.MessaggioInEntrata.Data;

                    // In the background the reply becomes a system notification; in the foreground
                    // the status page opens unless it is already showing.
                    if (VariabiliGlobali.AppInBackground)
                    {
                        var notifica = new Notifica() { Titolo = "Risposta Centrale", Testo = e.MessaggioInEntrata.TestoMessaggio, Data = DateTime.Now.ToString("dd/MM/yyy HH:mm:ss") };
                        DependencyService.Get<INotification>().GeneraNotifica(notifica);
                    }
                    else
                    {
                        if (!VariabiliGlobali.PaginaStatoCentraleVisualizzata)
                        {
                            // Popping to root first leaves the stack as Home then
                            // StatoCentralePage, however deep the user was.
                            await Navigation.PopToRootAsync();
                            await Navigation.PushAsync(new StatoCentralePage(false));
                        }
                    }
                }
            });
        }

        private void RigeneraDB(object sender, EventArgs args)
        {
            // From a fresh state, tap k sees NumberOfTaps equal to k, so the tenth tap within 1000
            // ms of its predecessor rebuilds; taps 4 to 9 toast a countdown from 6 to 1, and tap
            // 10 toasts 0 before rebuilding.
            if (LastTap == null || (DateTime.Now - LastTap.Value).TotalMilliseconds < ToleranceInMs)
            {
                if (NumberOfTaps > 3)
                {
                    ("Rigenera DB tra " + (NumberOfTapsRequired - NumberOfTaps).ToString() + "...").ToToast();
                }

                if (NumberOfTaps == NumberOfTapsRequired)
                {
                    try
                    {
                        App.db.RigeneraDB();
                        ViewModel.GetDispositivi();
                        "Database rigenerato".ToToast();

                        // After a rebuild, the menu entry with Id 1 is retitled to prompt for a
                        // new password.
                        VariabiliGlobali.MyRootPageMasterViewModel.MenuItems.Where(mi => mi.Id == 1).FirstOrDefault().Titolo = "Imposta Password";
                        
                        if (root != null)
                            root.RefreshPagina();
                    }
                    catch (Exception ex)
                    {
                        ex.Message.ToToast();
                    }
                    
                    // Back to the starting state whatever the outcome, so a failed rebuild does
                    // not leave the counter at the limit.
                    NumberOfTaps = 1;
                    // Clearing LastTap makes the next tap start a new series whatever its timing.
                    LastTap = null;

                    return;
                }
                else
                {
                    NumberOfTaps++;
                    LastTap = DateTime.Now;
                }
            }
            else
            {
                // A slow tap only sets the timing reference and leaves the count at 1, so ten
                // further quick taps are needed after it.
                NumberOfTaps = 1;
                LastTap = DateTime.Now;
            }
        }
    }
}
