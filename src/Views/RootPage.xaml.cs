/*
 * Root master-detail shell of the app. The constructor shows HomePage, which is given this page,
 * in a MyNavigationPage and listens for menu selections. Each time the page appears, it may show
 * one gating popup: first activation, then password entry. Menu items are routed by lowercased
 * title to exit, to a password popup, or to a page created by reflection from the item's
 * TargetType. Exceptions are reported through a toast or an alert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IXVOFEN.Controls;
using IXVOFEN.Extensions;
using IXVOFEN.Interfaces;
using IXVOFEN.PopupPages;
using Rg.Plugins.Popup.Services;

namespace IXVOFEN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : MasterDetailPage
    {
        public RootPage( )
        {
            InitializeComponent( );

            Detail = new MyNavigationPage(new HomePage(this));

            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        protected override async void OnAppearing( )
        {
            base.OnAppearing( );

            try
            {
                // Activation takes priority, and returning here means the password popup can only
                // show on a later appearance.
                if(! App.db.GetVG( ).appAttivata && !VariabiliGlobali.visualizzatoPopupAttivazione)
                {
                    PopupAttivaApp popupAttivazione = new PopupAttivaApp(this);
                    await PopupNavigation.Instance.PushAsync(popupAttivazione,true);

                    return;
                }

                // This needs a stored non-empty password, no correct entry yet and the popup not
                // already shown; these flags are static on VariabiliGlobali.
                if(!String.IsNullOrEmpty(App.db.GetVG().passwordUsoApp) && !VariabiliGlobali.inseritaPasswordAccessoCorretta && !VariabiliGlobali.visualizzatoPopupInserisciPassword)
                {
                    PopupInserisciPassword popupInserisciPassword = new PopupInserisciPassword(this);
                    await PopupNavigation.Instance.PushAsync(popupInserisciPassword,true);
                }
            }
            catch(Exception ex)
            {
                ex.Message.ToToast(ToastNotificationType.Info);
            }

            return;
        }

        protected override void OnDisappearing( )
        {
            base.OnDisappearing( );
        }

        /// <summary>
        /// This calls base.OnAppearing, not this class's override, so the popup checks above do not
        /// run again.
        /// </summary>
        public void RefreshPagina( )
        {
            base.OnAppearing( );
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if(!(e.SelectedItem is RootPageMenuItem item))
                {
                    return;
                }
                                
                // Clearing the selection lets the same menu item be tapped again later.
                MasterPage.ListView.SelectedItem = null;
                // Lowercasing makes matching case-insensitive, so "Reimposta Password" reaches the
                // password popup branch.
                string    titoloSelezionato = item.Titolo.ToLower();
                switch(titoloSelezionato)
                {
                    case "esci":
                        ChiudiApp( );
                        break;
                    case "imposta password":
                    case "reimposta password":
                        var popupImpostaPassword = new PopupImpostazionePassword( );
                        await PopupNavigation.Instance.PushAsync(popupImpostaPassword,true);
                        break;
                    default:
                        Page    pagina = null;
                        // The home page's constructor takes the RootPage, as in the constructor
                        // above. Other targets need a parameterless constructor.
                        if(item.Titolo.ToLower() == "home")
                        {
                            pagina = (Page)Activator.CreateInstance(item.TargetType, this);
                        }
                        else
                        {
                            pagina = (Page)Activator.CreateInstance(item.TargetType);
                        }
                        pagina.Title = item.Titolo;
                        // Each selection replaces Detail with a new navigation stack, which drops
                        // the previous page history.
                        Detail       = new MyNavigationPage(pagina);
                        break;
                }

                // On UWP desktop the menu stays open after a selection. On other platforms it
                // closes.
                if(Device.Idiom == TargetIdiom.Desktop && Device.RuntimePlatform.ToLower( ) == "uwp")
                {
                    IsPresented = true;
                }
                else
                {
                    IsPresented = false;
                }
            }
            catch(Exception)
            {
                await DisplayAlert("ERRORE", "Errore imprevisto!!\nL'app verrà chiusa.","OK");
            }
        }

        public async void ChiudiApp( )
        {
            var conferma = await DisplayAlert("Uscita","Vuoi veramente uscire dall'app?","Sì","No");
            // The app closes only on "Sì". If no ICloseApp implementation is registered, closer is
            // null and nothing happens.
            if(conferma)
            {
                var closer = DependencyService.Get<ICloseApp>( );
                closer?.ChiudiApp( );
            }
        }
    }
}
