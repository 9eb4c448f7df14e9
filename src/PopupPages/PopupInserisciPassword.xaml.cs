/*
 * Asks for the stored password before the app can be used. While shown, it marks itself open in
 * VariabiliGlobali. It does not close on an outside click, and back asks RootPage to close the
 * app. A correct password sets the flag that the password was given, pops the popup and asks
 * RootPage to refresh its page.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IXVOFEN.Views;
using IXVOFEN.Extensions;
using IXVOFEN.Interfaces;

namespace IXVOFEN.PopupPages
{
    /// <summary>
    /// Asks the access password when one is stored.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInserisciPassword : Rg.Plugins.Popup.Pages.PopupPage
    {
        RootPage root;
        public PopupInserisciPassword(RootPage root = null)
        {
            InitializeComponent();
            this.root = root;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag follows Appearing and Disappearing, so it is true only while the popup is
            // shown.
            VariabiliGlobali.visualizzatoPopupInserisciPassword = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            VariabiliGlobali.visualizzatoPopupInserisciPassword = false;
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

        // Back asks to leave the app, as on the activation popup.
        protected override bool OnBackButtonPressed()
        {
            root?.ChiudiApp();
            // true marks back as handled here; with no root, back does nothing.
            return true;
        }

        // A click outside does not close the popup.
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void VerificaPassword(object sender, EventArgs e)
        {
            try
            {
                // Empty input is checked first, then a mismatch. The typed text is trimmed before
                // the comparison, the stored password is not.
                if (string.IsNullOrEmpty(passwordAccesso.Text))
                {
                    "Bisogna inserire prima la password...".ToToast(ToastNotificationType.Info);
                }
                else if (passwordAccesso.Text.Trim() != App.db.GetVG().passwordUsoApp)
                {
                    "Password non corretta!!".ToToast(ToastNotificationType.Info);
                }
                else
                {
                    // Set before the pop and the refresh, so code run by either already sees it.
                    VariabiliGlobali.inseritaPasswordAccessoCorretta = true;
                    await PopupNavigation.Instance.PopAsync();
                    if (root != null)
                        root.RefreshPagina();
                }
            }
            catch (Exception ex)
            {
                // Any error, from the database or from the pop, is shown as a toast.
                ex.Message.ToToast(ToastNotificationType.Info);
            }
        }
    }
}
