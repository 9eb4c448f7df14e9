/*
 * Lets the user edit an existing Comando in place. The constructor binds the passed object as the
 * page's BindingContext. The Done handler writes the trimmed text of the two entry fields back
 * into that same object and pops the page, so the caller sees the changes through its own
 * reference.
 */
using IXVOFEN.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXVOFEN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModificaComando : ContentPage
    {
        private Comando comandoDaModificare;

        public ModificaComando(Comando comando)
        {
            InitializeComponent();

            BindingContext = comandoDaModificare = comando;
        }

        protected override void OnAppearing( )
        {
            base.OnAppearing( );
        }

        protected override void OnDisappearing( )
        {
            base.OnDisappearing( );
        }

        private async void OnFattoClicked(object sender, EventArgs e)
        {
            comandoDaModificare.Descrizione = DescrizioneComando.Text.Trim( );
            comandoDaModificare.SmsDaInviare = SmsDaInviare.Text.Trim( );
            await Navigation.PopAsync( );
        }
    }
}
