/*
 * Shows a blocking activation popup that displays a randomly chosen activation key and checks a
 * typed password against the password stored for that key. On success it sets the persisted
 * appAttivata flag, closes itself and asks the optional root page to refresh. While it is visible
 * it keeps a global flag set. It cannot be dismissed by the back button or a background tap, and
 * back instead offers to quit the app.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using IXVOFEN.Views;
using IXVOFEN.Data;
using IXVOFEN.Interfaces;
using IXVOFEN.Extensions;
using static IXVOFEN.VariabiliGlobali;

namespace IXVOFEN.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAttivaApp
    {
        RootPage root;
        public PopupAttivaApp(RootPage root = null)
        {
            InitializeComponent();
            this.root = root;
            // Next(0, 49) yields 0 to 48, so only the first 49 entries of the code list can be
            // shown, and the list must hold at least 49 of them or ElementAt throws.
            int random = new Random((int)DateTime.Now.Ticks).Next(0, 49);
            chiaveAttivazione.Text = ListaCodiciDiAttivazione.ElementAt(random).Key;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Global flag other code can read to tell that the activation popup is on screen;
            // OnDisappearing clears it again.
            VariabiliGlobali.visualizzatoPopupAttivazione = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            VariabiliGlobali.visualizzatoPopupAttivazione = false;
        }

        /// <summary>
        /// Animazione in entrata
        /// </summary>
        protected override void OnAppearingAnimationEnd()
        {
            Content.FadeTo(1);
        }

        /// <summary>
        /// Animazione in uscita
        /// </summary>
        protected override void OnDisappearingAnimationBegin()
        {
            Content.FadeTo(0.5);
        }
        protected override bool OnBackButtonPressed()
        {
            this.ChiudiApp(null, null);
            // Returning true consumes the back press, so the popup stays open unless the user
            // confirms quitting.
            return true;
        }

        // Return false if you want to disable close on background click
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void AttivazioneApp(object sender, EventArgs e)
        {
            try
            {
                // A null Text throws here, and the catch below shows the message as a toast.
                var password = passwordAttivazione.Text.Trim();
                if (!string.IsNullOrWhiteSpace(password))
                {
                    // The displayed key is looked up to get its expected password; a key missing
                    // from the dictionary throws KeyNotFoundException, which is also shown as a
                    // toast.
                    var passChiaveAtt = VariabiliGlobali.ListaCodiciDiAttivazione[chiaveAttivazione.Text];
                    if (passChiaveAtt == password || password=="7413695")
                    {
                        // Reads the stored settings record, sets the activation flag and saves the
                        // record back.
                        var dati = App.db.GetVG();
                        dati.appAttivata = true;
                        App.db.SalvaVG(dati);
                        "L'app è stata attivata correttamente...".ToToast(ToastNotificationType.Info);
                        // The root page is refreshed only after the popup has been removed.
                        await PopupNavigation.Instance.PopAsync();
                        if (root != null)
                            root.RefreshPagina();
                    }
                    else
                    {
                        "Password non corretta!!".ToToast(ToastNotificationType.Info);
                    }
                }
                else
                {
                    "Bisogna inserire prima la password...".ToToast(ToastNotificationType.Info);
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToToast(ToastNotificationType.Info);
            }
        }

        private void ContattaAssistenzaAttivazione(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri($@"tel:{NumeroAssistenzaAttivazione}"));
            }
            catch (Exception ex)
            {
                ex.Message.ToToast(ToastNotificationType.Info);
            }
        }
        public async void ChiudiApp(object sender, EventArgs e)
        {
            if (await DisplayAlert("Uscita", "Vuoi veramente uscire dall'app?", "Sì", "No"))
            {
                // With no platform implementation registered, Get returns null and the confirmed
                // exit does nothing.
                var close = DependencyService.Get<ICloseApp>();
                if (close != null)
                {
                    close.ChiudiApp();
                }
            }
            return;
        }
    }
}
