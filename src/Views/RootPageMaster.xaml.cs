using IXVOFEN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXVOFEN.Views
{
    /// <summary>
    /// The menu page: one row per MenuItems entry of its view model.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageMaster : ContentPage
    {
        public RootPageMaster()
        {
            InitializeComponent();
            BindingContext = VariabiliGlobali.MyRootPageMasterViewModel = new RootPageMasterViewModel();
        }
    }
}
