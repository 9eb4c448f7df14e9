/*
 * A Xamarin.Forms page where the user picks a model from a list, and the choice is written into a
 * shared view model. The constructor builds the UI, binds the page to the global view model, then
 * starts an async load. That load reads models from SQLite and downloads them from the server only
 * if none came back. The ItemSelected handler is attached only after that load ends, and it stores
 * the chosen model on ViewModel.Dispositivo before popping the page.
 */
namespace IXVOFEN.Views {
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using IXVOFEN.Extensions;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\ScegliModello.xaml")]
    public class ScegliModello : global::Xamarin.Forms.ContentPage {
        
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.ListView ListViewModelli;

        /// <summary>
        /// The same global instance is used as BindingContext, so ListaModelli and IsRefreshing
        /// bindings reflect this object and the chosen model stays visible to other pages.
        /// </summary>
        private IXVOFEN.ViewModels.DispositiviViewModel ViewModel;

        public ScegliModello() {
            this.InitializeComponent();
            
            /* Inizializzazione ViewModel */
            this.BindingContext = ViewModel = VariabiliGlobali.MyDispositiviViewModelGlobal;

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
        /// async void: the constructor returns before the download finishes; a failed download
        /// shows its error as a toast.
        /// </summary>
        private async void InizializzaPagina()
        {
            /* Check se la lista modelli è vuota se vuota prendo da server */
            ViewModel.GetModelliDaSQLite();
            // The server is contacted only when SQLite produced no models.
            if(ViewModel.ListaModelli.Count == 0)
            {
                try
                {
                    // Disposing the HUD when the using block exits, even on an exception, hides
                    // the progress indicator before any toast appears.
                    using(new Interfaces.HUD("Download modelli in corso..."))
                    {
                        await VariabiliGlobali.MyDispositiviViewModelGlobal.GetModelliDaServer(VariabiliGlobali.urlDownloadModelli);
                    }
                }
                catch (Exception ex)
                {
                    // A failed download is shown as a toast, and the list below still gets its handler.
                    ex.Message.ToToast();
                }
            }
            
            /* Gestione del ItemSelected della ListView */
            ListViewModelli.ItemSelected += async (sender, e) => {
                                
                if (ListViewModelli.SelectedItem == null) {
                    return;
                }

                ViewModel.Dispositivo.Modello = ListViewModelli.SelectedItem as Models.Modello;

                ListViewModelli.SelectedItem = null;
                await Navigation.PopAsync();
                
            };
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent() {
            if (((global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider != null) 
                        && (global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider(typeof(ScegliModello).GetTypeInfo().Assembly.GetName(), "Views/ScegliModello.xaml") != null))) {
                this.__InitComponentRuntime();
                return;
            }
            if (((global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null) 
                        && (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null))) {
                this.__InitComponentRuntime();
                return;
            }
            global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            /* ListViewModelli */
            ListViewModelli = new global::Xamarin.Forms.ListView(ListViewCachingStrategy.RecycleElement);
            ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("ListViewModelli", ListViewModelli);
            if (ListViewModelli.StyleId == null) {
                ListViewModelli.StyleId = "ListViewModelli";
            }
            this.SetValue(global::Xamarin.Forms.Page.TitleProperty, "Scegli il modello");
            this.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.White);
            /* stackLayout*/
            var stackLayout = new global::Xamarin.Forms.StackLayout();
            stackLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            stackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(15d, 15d));
            ListViewModelli.SetValue(global::Xamarin.Forms.ListView.SeparatorColorProperty, global::Xamarin.Forms.Color.Transparent);
            ListViewModelli.SetValue(global::Xamarin.Forms.ListView.HasUnevenRowsProperty, true);
            ListViewModelli.SetBinding(global::Xamarin.Forms.ListView.ItemsSourceProperty, "ListaModelli");
            ListViewModelli.SetValue(global::Xamarin.Forms.ListView.IsPullToRefreshEnabledProperty, true);
            ListViewModelli.SetBinding(global::Xamarin.Forms.ListView.RefreshCommandProperty, "RefreshListaModelliCommand");
            ListViewModelli.SetBinding(global::Xamarin.Forms.ListView.IsRefreshingProperty, "IsRefreshing");
            ListViewModelli.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.White);
            ListViewModelli.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
            /* datatemplate */
            var datatemplate = new global::Xamarin.Forms.DataTemplate(() => {
                /* grid */ 
                var grid = new global::Xamarin.Forms.Grid();
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(50, GridUnitType.Absolute)});
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new GridLength(1, GridUnitType.Absolute)});
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute)});
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)});
                /* image */
                var image = new global::Xamarin.Forms.Image();
                image.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                image.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                image.SetValue(global::Xamarin.Forms.Image.SourceProperty, ImageSource.FromFile("centrale.png"));
                grid.Children.Add(image);
                /* label */
                var label = new global::Xamarin.Forms.Label();
                label.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                label.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                label.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Descrizione");
                label.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
                grid.Children.Add(label);
                /* boxView */
                var boxView = new global::Xamarin.Forms.BoxView();
                boxView.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                boxView.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                boxView.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
                boxView.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1d);
                boxView.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.FromHex("#B50A0A"));
                grid.Children.Add(boxView);
                var viewCell = new ViewCell();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(viewCell, new global::Xamarin.Forms.Internals.NameScope());
                viewCell.View = grid;
                return viewCell;
            }
            );
        
            ListViewModelli.SetValue(global::Xamarin.Forms.ListView.ItemTemplateProperty, datatemplate);
            stackLayout.Children.Add(ListViewModelli);
            this.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, stackLayout);
        }
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ScegliModello));
            // The XAML loader does not set this field, so the named ListView is looked up after
            // loading.
            this.ListViewModelli = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "ListViewModelli");
        }
    }
}
