/*
 * Sets up the Xamarin.Forms application by building the root page as the main page and tracking
 * the app lifecycle. On start, sleep and resume it updates the shared background flag in
 * VariabiliGlobali, and on start and resume it clears notifications through a platform service.
 * The database and HUD provider are created lazily on first access.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Messaging;

namespace IXVOFEN
{
    public partial class App : Application
    {
        public static int AnimationSpeed = 250;

        #region Singleton
        private static Data.Database _db;
        public static Data.Database db
        {
            get{
                // The first read creates the database and every later read returns that same
                // instance.
                if(_db == null){
                    _db  = new Data.Database();
                }
            return _db;
            }
        }
        #endregion

        public Interfaces.IHUDProvider _hud = null;
        public Interfaces.IHUDProvider Hud
        {
            // Resolved from DependencyService on first use and cached; if the lookup returns null,
            // it is retried on the next read.
            get { return _hud ?? (_hud = DependencyService.Get<Interfaces.IHUDProvider>()); }
        }

        /// <summary>
        /// Hides Application.Current with a cast to App, so it throws InvalidCastException if the
        /// running application is not an App.
        /// </summary>
        public static new App Current
        {
            get { return (App)Application.Current; }
        }

        /// <summary>
        /// Kept so that OnResume can refresh the page that was shown.
        /// </summary>
        private Views.RootPage root;

        public App()
        {
            InitializeComponent();
            MainPage = root = new Views.RootPage();
        }

        public static bool IsNetworkRechable
        {
            get;set;
        }

        protected override void OnStart()
        {
            VariabiliGlobali.AppInBackground = false;
            DependencyService.Get<Interfaces.INotification>().CancellaNotifiche();
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            VariabiliGlobali.AppInBackground = true;
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            VariabiliGlobali.AppInBackground = false;
            // Resuming resets the password-accepted flag, so an earlier correct entry no longer
            // counts once the app returns.
            VariabiliGlobali.inseritaPasswordAccessoCorretta = false;
            // Handle when your app resumes
            root.RefreshPagina();
            DependencyService.Get<Interfaces.INotification>().CancellaNotifiche();
        }


    }
}
