/*
 * Shows the commands of the selected device's model, sends a chosen one by SMS to the control
 * unit, and then waits for the reply through the shared DispositiviViewModel. The view model comes
 * from VariabiliGlobali, so its Dispositivo and that device's Modello must be set before the page
 * is constructed. Each time the page appears, it marks itself visible in VariabiliGlobali and
 * checks SMS and phone permissions, and it leaves the page if either is missing.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Messaging;
using IXVOFEN.Models;
using IXVOFEN.Extensions;
using IXVOFEN.Interfaces;
using IXVOFEN.ViewModels;

namespace IXVOFEN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatoCentralePage : Base.BasePage
    {
        bool FromNotifica;
        private DispositiviViewModel ViewModel;

        public StatoCentralePage(bool FromNotifica = false)
        {
            InitializeComponent();
            this.FromNotifica = FromNotifica;
            InizializzaPagina();
        }

        #region OVERRIDE FUNCTIONS
        protected override void OnAppearing()
        {
            base.OnAppearing();   
            // The flag stays true only while the page is on screen, because OnDisappearing resets
            // it.
            VariabiliGlobali.PaginaStatoCentraleVisualizzata = true;
            RichiediPermessiNecessari();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();   
            VariabiliGlobali.PaginaStatoCentraleVisualizzata = false;
        }
        #endregion

        #region FUNCTIONS
        private void InizializzaPagina()
        {
            // Binds to the shared view model instance, so changes to its status properties reach
            // this page through binding.
            BindingContext = ViewModel = VariabiliGlobali.MyDispositiviViewModelGlobal;
            ListViewComandi.ItemsSource = ViewModel.Dispositivo.Modello.ListaComandi.Where(c => c.IsEnabled).ToList();
            // Only enabled commands are listed, at 55 units per row, so 3 enabled commands give a
            // height of 165.
            ListViewComandi.HeightRequest = 55 * ViewModel.Dispositivo.Modello.ListaComandi.Where(c => c.IsEnabled).Count();

            ListViewComandi.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
            {
                try
                {
                    if (ListViewComandi.SelectedItem == null)
                        return;
                    Comando comando = ListViewComandi.SelectedItem as Comando;
                    // Clearing the selection lets the same command be tapped again; doing so
                    // raises ItemSelected once more, and the null check above ends that call at
                    // once.
                    ListViewComandi.SelectedItem = null;

                    InvioComando(comando);
                }
                catch (Exception ex)
                {
                    ex.Message.ToToast(ToastNotificationType.Info);
                }
            };
        }
        /// <summary>
        /// With chiediConferma true, the default, nothing is sent until the user confirms in a
        /// dialog.
        /// </summary>
        private async void InvioComando(Comando cmd, bool chiediConferma = true)
        {
            bool ConfermaInvio = true;
            if (chiediConferma)
            {
                ConfermaInvio = await DisplayAlert("Invio comando", cmd.Descrizione + "?", "Sì", "No");
            }
            if (ConfermaInvio)
            {
                // The "xxxx" placeholder in the command text is replaced with the device PIN, and
                // the message goes to the device's Numero.
                string smsDaInviare = cmd.SmsDaInviare.Replace("xxxx", ViewModel.Dispositivo.PIN);
                try
                {
                    CrossMessaging.Current.SmsMessenger.SendSms(ViewModel.Dispositivo.Numero, smsDaInviare);            
                    // The page shows the wait, then the reply; false means none came in time.
                    if (!await ViewModel.InAttesaDiRispostaCentrale())
                        "La centrale non ha risposto...".ToToast(ToastNotificationType.Info);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Errore", "Si è verificato un errore durante l'invio della richiesta\n" + ex, "OK");
                }
            }
        }
        private void ContattaAssistenza(object sender, EventArgs e)
        {
            try {
                // Opens the dialer through a tel: URI for the support number; a failure only shows
                // a toast.
                Device.OpenUri(new Uri("tel:" + VariabiliGlobali.NumeroAssistenza));
            } catch (Exception ex) { ex.Message.ToToast(ToastNotificationType.Info); }
        }
        private async void RichiediPermessiNecessari()
        {
            try
            {
                var statusSMS = PermissionStatus.Unknown;
                statusSMS = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Sms);
                if (statusSMS != PermissionStatus.Granted)
                {
                    // Asks only when the permission is not yet granted, and the result replaces
                    // the status only if the returned map holds the SMS key.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Sms });
                    if (results.ContainsKey(Permission.Sms))
                        statusSMS = results[Permission.Sms];
                }
                var statusPhone = PermissionStatus.Unknown;
                statusPhone = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone);
                if (statusPhone != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Phone });
                    //Best practice to always check that the key exists
                    if (results.ContainsKey(Permission.Phone))
                        statusPhone = results[Permission.Phone];
                }
                // If either permission is still missing, the user may open the app settings, and
                // the page is popped whichever button was chosen.
                if(statusSMS != PermissionStatus.Granted || statusPhone != PermissionStatus.Granted)
                {
                    if (await DisplayAlert("Attenzione", "Non tutti i permessi necessari per l'utilizzo dell'app risultano attivi.\nClicca su impostazioni e controlla le autorizzazioni ancora da attivare.", "Impostazioni", "Annulla"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // Any failure during the checks shows a warning that SMS may not be sendable, and
                // the page stays open.
                await DisplayAlert("Attenzione", "Potrebbe non essere possibile inviare SMS.", "OK");
            }
        }
        #endregion
    }
}
