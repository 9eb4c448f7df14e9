// Part of the stand-in for the phone (host/): it sets the app going, does what the app asks of the
// platform (HUD, notifications, closing, incoming SMS, alerts), draws the screen as text and reads
// one input a line: tap TEXT, type N TEXT, toggle N, hold ROW ACTION, pull, back, menu, sleep,
// resume, sms NUMBER TEXT.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using IXVOFEN.Interfaces;
using IXVOFEN.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IXVOFEN.Host
{
    /// <summary>
    /// One object serves the app as every platform service it asks through DependencyService, and
    /// also drives the input loop. App code runs on ui, while Esegui and Attendi block the caller's
    /// thread until it is done.
    /// </summary>
    public class Telefono : IHUDProvider, INotification, ICloseApp, IIncomingMessageReceiver, ISystemResourcesProvider
    {
        readonly FiloUI ui = new FiloUI();
        App app;
        /// <summary>
        /// progressoAperto follows DisplayProgress and Dismiss. While it is true, Attendi keeps
        /// waiting, up to its limit.
        /// </summary>
        bool inBackground, progressoAperto;
        /// <summary>
        /// Notifications raised since the last CancellaNotifiche.
        /// </summary>
        int notificheAperte;
        /// <summary>
        /// Unanswered alerts, oldest first. tap answers only the first one, and back cancels it.
        /// </summary>
        readonly List<AlertArguments> avvisi = new();
        /// <summary>
        /// The pages that last got Appearing, which AggiornaPagineVisibili compares against.
        /// </summary>
        List<Page> pagineVisibili = new();

        // What the last screen showed, for the next input.
        readonly List<(string nome, Action tocco)> tocchi = new();
        /// <summary>
        /// These lists are filled by Disegna in drawing order and numbered from 1 as drawn, so
        /// "type 2 x" sets the second Entry on the screen.
        /// </summary>
        readonly List<Entry> campi = new();
        readonly List<Switch> interruttori = new();
        /// <summary>
        /// Each name drawn for a list row, with its cell, for hold.
        /// </summary>
        readonly List<(string nome, Cell cella)> righe = new();
        /// <summary>
        /// The last pull-to-refresh list drawn, and the target of pull.
        /// </summary>
        ListView elencoAggiornabile;

        public event EventHandler<IncomingMessageEventArgs> IncomingMessageReceived;

        public Telefono()
        {
            // Forms setup and the App are made on the UI thread, so IsInvokeRequired is false for
            // app code and its awaits come back there.
            ui.Esegui(() =>
            {
                // Set before the App is created, so whatever it does through Device or
                // DependencyService already finds these services.
                Device.PlatformServices = new ServiziPiattaforma(ui);
                Device.Info = new InfoSchermo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
                DependencyService.RegisterSingleton<IHUDProvider>(this);
                DependencyService.RegisterSingleton<INotification>(this);
                DependencyService.RegisterSingleton<ICloseApp>(this);
                DependencyService.RegisterSingleton<IIncomingMessageReceiver>(this);
                // DisplayAlert sends this message. The alert stays open until tap or back calls
                // SetResult, which ends the awaiting DisplayAlert.
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (pagina, avviso) =>
                {
                    avvisi.Add(avviso);
                    Console.WriteLine("AVVISO: " + DescriviAvviso(avviso));
                });
                app = new App();
                app.SendStart();
            });
            // Waits for startup work to finish, then draws the first screen.
            Attendi();
        }

        /// <summary>
        /// Runs one input, waits until the app is still, then draws the screen.
        /// </summary>
        public void Esegui(string input)
        {
            Console.WriteLine("> " + input);
            // "type 2 mario rossi" gives comando "type" and resto "2 mario rossi", which the type
            // case splits again into "2" and "mario rossi".
            var (comando, resto) = Dividi(input);
            ui.Esegui(() =>
            {
                switch (comando)
                {
                    case "tap": Tocca(resto); break;
                    case "type":
                        var (numero, testo) = Dividi(resto);
                        // A bad number throws on the UI thread, where the loop prints the
                        // exception and the input is skipped.
                        campi[int.Parse(numero) - 1].Text = testo;
                        break;
                    case "toggle":
                        var interruttore = interruttori[int.Parse(resto) - 1];
                        interruttore.IsToggled = !interruttore.IsToggled;
                        break;
                    case "hold":
                        // Row names can hold spaces, so the match is by prefix: "hold Casa
                        // Elimina" finds the row named "Casa" and looks for the action "Elimina".
                        // With no match the tuple is default, so ?. skips the lookup and voce
                        // stays null.
                        var riga = righe.LastOrDefault(r => resto.StartsWith(r.nome + " "));
                        var voce = riga.cella?.ContextActions.FirstOrDefault(m => m.Text == resto.Substring(riga.nome.Length + 1));
                        if (voce == null)
                            Console.WriteLine("Niente da tenere premuto: " + resto);
                        else
                            ((IMenuItemController)voce).Activate();
                        break;
                    case "pull": elencoAggiornabile?.SendRefreshing(); break;
                    case "back": Indietro(); break;
                    case "menu": Radice.IsPresented = !Radice.IsPresented; break;
                    // inBackground is set first, so the pages get Disappearing before OnSleep
                    // runs.
                    case "sleep":
                        inBackground = true;
                        AggiornaPagineVisibili();
                        app.SendSleep();
                        break;
                    // OnResume runs first. Pages get Appearing again in Attendi, once inBackground
                    // is false.
                    case "resume":
                        app.SendResume();
                        inBackground = false;
                        break;
                    case "sms":
                        var (mittente, messaggio) = Dividi(resto);
                        // Raised on the UI thread, so handlers can touch pages directly.
                        IncomingMessageReceived?.Invoke(this, new IncomingMessageEventArgs
                        {
                            MessaggioInEntrata = new MessaggioInEntrata
                            {
                                Mittente = mittente,
                                TestoMessaggio = messaggio,
                                Data = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")
                            }
                        });
                        break;
                    default: Console.WriteLine("Input sconosciuto: " + input); break;
                }
            });
            Attendi();
        }

        /// <summary>
        /// The first word of an input and the rest of it.
        /// </summary>
        static (string, string) Dividi(string testo)
        {
            var parti = testo.Split(' ', 2);
            // With no space the rest is empty: "back" gives ("back", "").
            return (parti[0], parti.Length > 1 ? parti[1] : "");
        }

        /// <summary>
        /// These casts throw if MainPage or Detail is another kind of page.
        /// </summary>
        MasterDetailPage Radice => (MasterDetailPage)app.MainPage;

        NavigationPage Dettaglio => (NavigationPage)Radice.Detail;

        /// <summary>
        /// Waits until the UI thread is still and no progress is shown, sending Appearing and
        /// Disappearing as pages come and go; then draws the screen.
        /// </summary>
        void Attendi()
        {
            // A 30-second cap on the waiting in one call. Past it the inner wait stops at once,
            // but pages are still refreshed and the screen is drawn.
            var limite = Environment.TickCount64 + 30000;
            bool cambiato = true;
            while (cambiato)
            {
                // Still means an empty queue, no work for 100 ms and no progress shown.
                while (!(ui.Fermo(100) && !progressoAperto) && Environment.TickCount64 < limite)
                    Thread.Sleep(20);
                cambiato = false;
                // Appearing handlers can post work or push pages, so the wait repeats until a
                // refresh finds nothing changed.
                ui.Esegui(() => cambiato = AggiornaPagineVisibili());
            }
            ui.Esegui(() => Console.Write(Disegna()));
        }

        /// <summary>
        /// Sends Disappearing to the pages no longer shown and Appearing to the new ones, as the
        /// phone does; true when anything changed.
        /// </summary>
        bool AggiornaPagineVisibili()
        {
            var visibili = new List<Page>();
            if (!inBackground)
                visibili.AddRange(new Page[] { Radice, Radice.Master, Dettaglio, Dettaglio.CurrentPage });
            visibili.AddRange(PopupNavigation.Instance.PopupStack);
            var prima = pagineVisibili;
            pagineVisibili = visibili;
            // Reverse sends Disappearing from the top down, so popups go before the pages under
            // them.
            foreach (var pagina in prima.Except(visibili).Reverse())
                pagina.SendDisappearing();
            foreach (var pagina in visibili.Except(prima))
            {
                // Set as a renderer would on the phone, before Appearing.
                pagina.IsPlatformEnabled = true;
                pagina.SendAppearing();
            }
            // SequenceEqual also counts a change of order as a change.
            return !prima.SequenceEqual(visibili);
        }

        void Tocca(string nome)
        {
            // Only the oldest alert can be answered, and its button names come before any control
            // with the same name. With Accept "Sì", "tap Sì" completes the alert with true.
            var avviso = avvisi.FirstOrDefault();
            if (avviso != null && (nome == avviso.Accept || nome == avviso.Cancel))
            {
                avvisi.Remove(avviso);
                avviso.SetResult(nome == avviso.Accept);
                return;
            }
            // The first control drawn with that name wins. With none, the default tuple gives a
            // null action.
            var tocco = tocchi.FirstOrDefault(t => t.nome == nome).tocco;
            if (tocco == null)
                Console.WriteLine("Niente da toccare: " + nome);
            else
                tocco();
        }

        void Indietro()
        {
            // Back answers the oldest alert as cancel first. Without one, the top popup is popped
            // unless it handles back itself. With neither, back goes to the root page.
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (avvisi.Count > 0)
            {
                avvisi[0].SetResult(false);
                avvisi.RemoveAt(0);
            }
            else if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
            }
            else
                Radice.SendBackButtonPressed();
        }

        static string DescriviAvviso(AlertArguments avviso) =>
            avviso.Title + " - " + avviso.Message + (avviso.Accept != null ? " (" + avviso.Accept + ")" : "") + " (" + avviso.Cancel + ")";

        /// <summary>
        /// The screen as text: the popup on top if one is open, else the menu when it is open,
        /// else the detail's current page.
        /// </summary>
        string Disegna()
        {
            tocchi.Clear(); campi.Clear(); interruttori.Clear(); righe.Clear();
            elencoAggiornabile = null;
            var schermo = new StringBuilder();
            // A popup on top is drawn before the open menu, which is drawn before the detail's
            // current page.
            Page pagina = PopupNavigation.Instance.PopupStack.LastOrDefault()
                ?? (Radice.IsPresented ? Radice.Master : Dettaglio.CurrentPage);
            // A page without a Title is headed "Popup".
            schermo.Append("=== ").Append(pagina.Title ?? "Popup");
            foreach (var voce in pagina.ToolbarItems)
            {
                // A toolbar item with no text is named by its icon file.
                var nome = string.IsNullOrEmpty(voce.Text) ? (voce.IconImageSource as FileImageSource)?.File : voce.Text;
                tocchi.Add((nome, ((IMenuItemController)voce).Activate));
                schermo.Append(" [").Append(nome).Append(']');
            }
            schermo.AppendLine(" ===");
            DisegnaElemento(pagina, schermo);
            foreach (var avviso in avvisi)
                schermo.AppendLine("AVVISO APERTO: " + DescriviAvviso(avviso));
            return schermo.ToString();
        }

        void DisegnaElemento(Element elemento, StringBuilder schermo)
        {
            // A hidden element is skipped with everything inside it.
            if (elemento is VisualElement visuale && !visuale.IsVisible)
                return;
            switch (elemento)
            {
                case Label etichetta:
                    if (!string.IsNullOrEmpty(etichetta.Text))
                        schermo.AppendLine(etichetta.Text);
                    break;
                case Entry campo:
                    campi.Add(campo);
                    // A password is masked by its length: "abcd" is drawn as "****".
                    var testo = campo.IsPassword ? new string('*', campo.Text?.Length ?? 0) : campo.Text;
                    // An Entry is tapped by its text, or by its placeholder when empty. The tap
                    // focuses and then unfocuses it, so code watching focus sees both changes.
                    tocchi.Add((string.IsNullOrEmpty(campo.Text) ? campo.Placeholder : campo.Text, () =>
                    {
                        campo.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                        campo.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    }));
                    // Drawn as "[1: text]", with "(non modificabile)" added when disabled.
                    schermo.AppendLine("[" + campi.Count + ": " + (string.IsNullOrEmpty(testo) ? "(" + campo.Placeholder + ")" : testo) + "]" + (campo.IsEnabled ? "" : " (non modificabile)"));
                    break;
                case Button pulsante:
                    tocchi.Add((pulsante.Text, pulsante.SendClicked));
                    schermo.AppendLine("(" + pulsante.Text + ")");
                    break;
                case Switch interruttore:
                    interruttori.Add(interruttore);
                    schermo.AppendLine("{" + interruttori.Count + ": " + (interruttore.IsToggled ? "ON" : "OFF") + "}");
                    break;
                case Image immagine:
                    // An image is drawn only when it has a tap recognizer and a file source, and
                    // it is named by that file.
                    var tocco = immagine.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tocco != null && immagine.Source is FileImageSource file)
                    {
                        tocchi.Add((file.File, () => tocco.SendTapped(immagine)));
                        schermo.AppendLine("[" + file.File + "]");
                    }
                    break;
                case ListView elenco:
                    // With more than one such list, the last one drawn is the one pulled.
                    if (elenco.IsPullToRefreshEnabled)
                        elencoAggiornabile = elenco;
                    if (elenco.IsRefreshing)
                        schermo.AppendLine("(aggiornamento in corso...)");
                    // One cell for each item, built from the list's template.
                    var celle = ((ITemplatedItemsView<Cell>)elenco).TemplatedItems.ToList();
                    for (int i = 0; i < celle.Count; i++)
                        DisegnaRiga(elenco, i, celle[i], schermo);
                    break;
                default:
                    // Other elements draw their logical children in order.
                    foreach (var figlio in elemento.LogicalChildren)
                        DisegnaElemento(figlio, schermo);
                    break;
            }
        }

        /// <summary>
        /// A list row on one line, with its context actions; tapping any of its labels taps it.
        /// </summary>
        void DisegnaRiga(ListView elenco, int indice, Cell cella, StringBuilder schermo)
        {
            var riga = new StringBuilder();
            // Only a ViewCell yields names; other cells give an empty row.
            if (cella is ViewCell vista)
                DisegnaElemento(vista.View, riga);
            // Each non-empty drawn line becomes a name for the row. Labels "Casa" and "Allarme"
            // draw "- Casa | Allarme", and either name taps the row.
            var nomi = riga.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            foreach (var nome in nomi)
            {
                // indice and cella are captured for each row, so every name taps its own row.
                tocchi.Add((nome, () => elenco.NotifyRowTapped(indice, cella)));
                righe.Add((nome, cella));
            }
            schermo.Append("- ").Append(string.Join(" | ", nomi));
            foreach (var voce in cella.ContextActions)
                schermo.Append(" <").Append(voce.Text).Append('>');
            schermo.AppendLine();
        }

        // IHUDProvider
        public void DisplayProgress(string message)
        {
            progressoAperto = true;
            Console.WriteLine("HUD: " + message);
        }

        public void Dismiss()
        {
            progressoAperto = false;
            Console.WriteLine("HUD chiuso");
        }

        public void DisplayToast(string message, ToastNotificationType type, string title) =>
            Console.WriteLine("TOAST: " + (title != null ? title + " - " : "") + message);

        // INotification
        public void CancellaNotifiche()
        {
            // The count is printed only when there was something to clear.
            if (notificheAperte > 0)
                Console.WriteLine("Notifiche cancellate: " + notificheAperte);
            notificheAperte = 0;
        }

        public void GeneraNotifica(Notifica notifica)
        {
            notificheAperte++;
            Console.WriteLine("NOTIFICA: " + notifica.Titolo + " - " + notifica.Testo + " (" + notifica.Data + ")");
        }

        // ICloseApp
        public void ChiudiApp()
        {
            Console.WriteLine("App chiusa");
            // Ends the whole process, not just the app.
            Environment.Exit(0);
        }

        // ISystemResourcesProvider
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
