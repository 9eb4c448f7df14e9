/*
 * Creates or edits one device on a page bound to the view model held in VariabiliGlobali. The
 * constructor sets the title and wires two handlers: focusing the command entry opens the model
 * picker, and tapping a command opens its editor. Saving needs a non-empty description, then calls
 * SalvaDispositivo and pops the page. Exceptions are shown as toasts.
 */
using IXVOFEN.Extensions;
using IXVOFEN.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXVOFEN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InserisciModificaDispositivo : ContentPage
    {
        ViewModels.DispositiviViewModel ViewModel;
        public InserisciModificaDispositivo()
        {
            InitializeComponent();
            // Binding the global instance means edits here change the same object stored in
            // VariabiliGlobali.
            BindingContext = ViewModel = VariabiliGlobali.MyDispositiviViewModelGlobal;
            InizializzaPagina();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Recomputed on each appearance so the list resizes after returning from another page;
            // for example, 4 commands give 4 × 55 = 220.
            ListViewComandi.HeightRequest = 55 * ViewModel.Dispositivo.Modello.ListaComandi.Count;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        void InizializzaPagina()
        {
            // An ID of 0 marks a device that has not been saved yet.
            if (ViewModel.Dispositivo.ID == 0)
                Title = "Nuovo dispositivo";
            else
                Title = "Modifica dispositivo";

            entrySceltaComandi.Focused += async (s, e) =>
            {
                // The entry works as a button: it gives up focus and the picker page is pushed
                // instead of text entry.
                Device.BeginInvokeOnMainThread(delegate
                {
                    entrySceltaComandi.Unfocus();
                });

                await Navigation.PushAsync(new ScegliModello());
            };

            ListViewComandi.ItemSelected += async (sender, e) =>
            {
                try
                {

                    if (ListViewComandi.SelectedItem == null)
                        return;

                    var c = ListViewComandi.SelectedItem as Models.Comando;
                    // Clearing the selection lets the same command be tapped again; this fires
                    // ItemSelected with null, which the check above ignores.
                    ListViewComandi.SelectedItem = null;
                    await Navigation.PushAsync(new ModificaComando(c));
                }
                catch (Exception ex)
                {
                    ex.Message.ToToast(ToastNotificationType.Info);
                }
            };
        }
        void OnSalvaDispositivoClicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(ViewModel.Dispositivo.Descrizione))
                {
                    "Bisogna inserire il nome del dispositivo per proseguire...".ToToast(ToastNotificationType.Info);
                    return;
                }
                ViewModel.SalvaDispositivo();
                "Lista dispositivi aggiornata con successo...".ToToast(ToastNotificationType.Info);
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                ex.Message.ToToast(ToastNotificationType.Info);
            }
        }
        private void AbilitaDisabilitaComando(object sender, ToggledEventArgs e)
        {
            Switch s = sender as Switch;
            var c = s.BindingContext as Models.Comando;
            if (!c.IsModificabile && !e.Value)
            {
                // Flipping back fires Toggled again with Value true, which skips this branch, so
                // there is no loop.
                s.IsToggled = !s.IsToggled;
                "Comando non disattivabile...".ToToast(ToastNotificationType.Info);
            }
        }
    }
}
