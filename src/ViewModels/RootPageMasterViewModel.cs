/*
 * Builds the three fixed side-menu items for binding, with Id 0, 1 and 2 for home, password and
 * exit.
 */
using IXVOFEN.ViewModels;
using IXVOFEN.Views;
using System.Collections.ObjectModel;
using IXVOFEN.Models;
using IXVOFEN.Extensions;

namespace IXVOFEN.ViewModels
{
    public class RootPageMasterViewModel : Base.BaseViewModel
    {
        public ObservableCollection<RootPageMenuItem> MenuItems { get; set; }

        #region CONSTRUCTOR
        public RootPageMasterViewModel()
        {
            var vg = App.db.GetVG();

            string TestoMenuPassword = "Imposta Password";
            // The password item reads as a reset when a usage password is already stored, and as
            // setting one otherwise.
            if (!string.IsNullOrEmpty(vg.passwordUsoApp))
            {
                TestoMenuPassword = "Reimposta Password";
            }

            Icon = "hamburger.png";
            Title = "Menù";
            MenuItems = new ObservableCollection<RootPageMenuItem>(new[]
            {
                new RootPageMenuItem { Id = 0, Titolo = "Home", Icona="home.png" },
                new RootPageMenuItem { Id = 1, Titolo = TestoMenuPassword, Icona="password.png" },
                new RootPageMenuItem { Id = 2, Titolo = "Esci", Icona="exit.png" },
            });
        }
        #endregion
    }
}
