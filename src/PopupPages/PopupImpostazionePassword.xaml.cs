using IXVOFEN.Data;
using IXVOFEN.Extensions;
using IXVOFEN.Interfaces;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXVOFEN.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupImpostazionePassword : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopupImpostazionePassword()
        {
            InitializeComponent();
            InizializzaPagina();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Effetto animazione in apertura
        /// </summary>
        protected override void OnAppearingAnimationEnd()
        {
            Content.FadeTo(1);
        }

        /// <summary>
        /// Effetto animazione in uscita
        /// </summary>
        protected override void OnDisappearingAnimationBegin()
        {
            Content.FadeTo(0.5);
        }


        /// <summary>
        /// Intercettazione del pulsante BACK
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // ritorno di base.OnBackButtonPressed() -> per permettere la chiusura al tocco del pulsante "indietro"
            // ritorno true -> per far rimanere la pagina aperta quando viene premuto il pulsante "indietro"
            return true;
        }
        protected override bool OnBackgroundClicked()
        {
            // ritorno true -> per chiudere la pagina quando si preme fuori dal popup
            // ritorno false -> per tenere aperta la pagina quando si tocca fuori dal popup
            return false;
        }

        /// <summary>
        /// The title is chosen once, at construction, from the stored password.
        /// </summary>
        private void InizializzaPagina()
        {
            //Se è la prima volta si intende "Imposta Password" altrimenti "Reimposta Password" (dalla master page)
            if (string.IsNullOrEmpty(App.db.GetVG().passwordUsoApp)) 
            {
                Titolo.Text = "Imposta Password";
            }
            else
            {
                Titolo.Text = "Reimposta Password";
            }

        }

        async void ImpostaPassword(object sender,EventArgs e)
        {
            try
            {
                TableVG variabiliGlobali = App.db.GetVG();

                // An empty field means the password should be removed, and only after
                // confirmation. Answering "No" changes nothing and keeps the popup open.
                if (string.IsNullOrEmpty(passwordUsoApp.Text))
                {
                    bool esci = await DisplayAlert("INFO", "Vuoi eliminare la password di accesso?", "Sì", "No");
                    if (esci)
                    {
                        // An empty string is stored, which InizializzaPagina reads the same way as
                        // null: no password set.
                        variabiliGlobali.passwordUsoApp = "";
                        App.db.SalvaVG(variabiliGlobali);
                        VariabiliGlobali.MyRootPageMasterViewModel.MenuItems.Where(mi => mi.Id == 1).FirstOrDefault().Titolo = "Imposta Password";

                        "Password eliminata...".ToToast(ToastNotificationType.Info);

                        await PopupNavigation.Instance.PopAsync(true);

                    }
                }
                else
                {
                    // The length is counted after trimming, so spaces alone or around the text
                    // don't count toward the 4 characters. Text with only spaces is not empty, so
                    // it gets this warning rather than the delete prompt.
                    if (passwordUsoApp.Text.Trim().Length >= 4)
                    {
                        //Salvo la password sul db
                        variabiliGlobali.passwordUsoApp = passwordUsoApp.Text.Trim();
                        App.db.SalvaVG(variabiliGlobali);
                        // The menu title must match what InizializzaPagina shows for the same
                        // state, so it switches to "Reimposta" once a password exists.
                        VariabiliGlobali.MyRootPageMasterViewModel.MenuItems.Where(mi => mi.Id == 1).FirstOrDefault().Titolo = "Reimposta Password";

                        "Password impostata correttamente...".ToToast(ToastNotificationType.Info);

                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    else
                    {
                       await DisplayAlert("ATTENZIONE", "Bisogna inserire una password di almeno 4 caratteri oppure lasciare vuoto per eliminare la password di accesso...", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the save, is only shown as a toast, and the popup stays
                // open.
                ex.Message.ToToast(ToastNotificationType.Info);
            }

        }

        /// <summary>
        /// Closes without touching the stored password.
        /// </summary>
        async void Annulla(object sender, EventArgs e)
        {
                "Operazione annullata...".ToToast(ToastNotificationType.Info);

            await PopupNavigation.Instance.PopAsync(true);
        }

      
    }
}
