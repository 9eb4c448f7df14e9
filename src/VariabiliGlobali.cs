/*
 * Holds app-wide static state that pages and the App class share. It keeps flags for first
 * openings, background status, popups and password entry, along with support numbers, activation
 * codes, a download URL and one lazily built device view model.
 */
using System.Collections.Generic;
using IXVOFEN.ViewModels;

namespace IXVOFEN
{
    public static class VariabiliGlobali
    {
        #region SINGLETON
        private static DispositiviViewModel _MyDispositiviViewModelGlobal;

        public static DispositiviViewModel MyDispositiviViewModelGlobal
        {
            get
            {
                // Built once with its title on first read; later reads return that same instance.
                if (_MyDispositiviViewModelGlobal == null)
                {
                    _MyDispositiviViewModelGlobal = new DispositiviViewModel()
                    {
                        Title = "Gestione dispositivi"
                    };
                }
                return _MyDispositiviViewModelGlobal;
            }
        }
        #endregion

        public static bool PrimaAperturaRootPage { get; set; }
        public static bool PrimaAperturaStatoCentrale { get; set; }

        /// <summary>
        /// App sets this to true in OnSleep and to false in OnStart and OnResume.
        /// </summary>
        public static bool AppInBackground { get; set; }

        public static bool PaginaStatoCentraleVisualizzata { get; set; }

        public static string NumeroAssistenzaAttivazione { get; set; }
        public static string NumeroAssistenza { get; set; }

        /// <summary>
        /// Starts as null, so readers must check it before use.
        /// </summary>
        public static Dictionary<string, string> ListaCodiciDiAttivazione = null;

        public static bool visualizzatoPopupAttivazione { get; set; }

        public static bool visualizzatoPopupInserisciPassword { get; set; }
        public static bool inseritaPasswordAccessoCorretta { get; set; }

        public static RootPageMasterViewModel MyRootPageMasterViewModel { get; set; }

        public static string urlDownloadModelli { get; set; }
    }
}
