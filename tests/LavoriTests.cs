/*
 * Drives the app end to end, one user job per test. Each test builds a Telefono on a fresh
 * temporary database, may seed it with Centrale, feeds host inputs through Usa, and then checks
 * the printed output with regular expressions and the stored state through Db. Each Usa starts a
 * new host process and ends with quit, so a second Usa in the same test starts from the database
 * the first one left, not from its last screen. The default Telefono stores an activated app with
 * no password, so most runs open on the device list.
 */
using IXVOFEN.Data;
using Xunit;

namespace IXVOFEN.Tests
{
    /// <summary>
    /// One test a job of shared/JOBS.md, driven through host/ as a user would.
    /// </summary>
    public class LavoriTests
    {
        [Fact]
        public void Avvio_MostraIDispositiviInOrdineDiNome()
        {
            var telefono = new Telefono();
            telefono.Centrale("Zeta");
            telefono.Centrale("Alfa");

            var schermo = telefono.Usa();

            // Zeta is saved first but listed after Alfa, so the list is ordered by name, and each
            // row offers Modifica and Cancella.
            Assert.Matches("(?s)=== Gestione dispositivi.*Elenco Dispositivi.*- Alfa <Modifica> <Cancella>\n- Zeta", schermo);
        }

        [Fact]
        public void Attivazione_SenzaCodiciLAppResta_NonAttivata()
        {
            // attivata: false stores no settings record at all.
            var telefono = new Telefono(attivata: false);

            var schermo = telefono.Usa();

            // With no activation codes, the start shows only a toast with the null-argument
            // message, draws no ATTIVAZIONE screen and leaves the flag false.
            Assert.Contains("TOAST: Value cannot be null", schermo);
            Assert.DoesNotContain("ATTIVAZIONE", schermo);
            Assert.False(telefono.Db.GetVG().appAttivata);
        }

        [Fact]
        public void PasswordDiAccesso_VuotaSbagliataGiusta()
        {
            var telefono = new Telefono(password: "1234");

            // Field 1 is the password box: the first tap finds it empty, 99 is wrong, and 1234
            // opens the device list.
            var schermo = telefono.Usa("tap Accedi", "type 1 99", "tap Accedi", "type 1 1234", "tap Accedi");

            Assert.Matches("(?s)PASSWORD DI ACCESSO.*TOAST: Bisogna inserire prima la password.*TOAST: Password non corretta!!.*> tap Accedi\n=== Gestione dispositivi", schermo);
        }

        [Fact]
        public void ImpostaReimpostaEdEliminaPassword()
        {
            var telefono = new Telefono();

            // 12 is refused as shorter than four characters, and OK closes that warning before
            // 4321 is accepted. The menu then offers Reimposta, where Fatto on an empty box asks
            // whether to delete the password.
            var schermo = telefono.Usa("menu", "tap Imposta Password", "type 1 12", "tap Fatto", "tap OK",
                "type 1 4321", "tap Fatto", "menu", "tap Reimposta Password", "tap Fatto");
            Assert.Matches("(?s)ATTENZIONE - Bisogna inserire una password di almeno 4.*TOAST: Password impostata.*- Reimposta Password.*Vuoi eliminare la password", schermo);
            Assert.Equal("4321", telefono.Db.GetVG().passwordUsoApp);

            // This run must first log in with 4321. Confirming the deletion stores an empty
            // string, not null, and the menu offers Imposta Password again; Annulla there changes
            // nothing.
            schermo = telefono.Usa("type 1 4321", "tap Accedi", "menu", "tap Reimposta Password", "tap Fatto", "tap Sì",
                "menu", "tap Imposta Password", "tap Annulla");
            Assert.Matches("(?s)TOAST: Password eliminata.*- Imposta Password.*TOAST: Operazione annullata", schermo);
            Assert.Equal("", telefono.Db.GetVG().passwordUsoApp);
        }

        [Fact]
        public void Menu_HomeEdEsci()
        {
            var telefono = new Telefono();

            var schermo = telefono.Usa("menu", "tap Home", "menu", "tap Esci", "tap Sì");

            Assert.Matches("(?s)=== Menù.*=== Home.*Uscita - Vuoi veramente uscire dall'app\\? \\(Sì\\) \\(No\\).*App chiusa", schermo);
            // Confirming Esci ends the host with exit code 0.
            Assert.Equal(0, telefono.CodiceUscita);
        }

        [Fact]
        public void AggiungiDispositivo()
        {
            var telefono = new Telefono();

            // The first Salva, with no name, is refused; fields 1 to 3 are the name, number and
            // PIN.
            var schermo = telefono.Usa("tap aggiungi.png", "tap Salva", "type 1 Casa", "type 2 3331234567", "type 3 1234", "tap Salva");

            Assert.Matches("(?s)=== Nuovo dispositivo.*TOAST: Bisogna inserire il nome.*TOAST: Lista dispositivi aggiornata.*=== Gestione dispositivi.*- Casa", schermo);
            var salvato = Assert.Single(telefono.Db.GetDispositivi());
            Assert.True(salvato.ID > 0);
            Assert.Equal(("Casa", "3331234567", "1234"), (salvato.Descrizione, salvato.Numero, salvato.PIN));
        }

        [Fact]
        public void ScegliModello_ScaricaDalServerDeiModelli()
        {
            var telefono = new Telefono();
            using var server = new ServerModelli();

            // The host takes the models address from --url.
            telefono.Argomenti = "--url " + server.Url;
            // Opening Seleziona downloads the list, and pull downloads it again; the chosen
            // model's commands then appear with their switches.
            var schermo = telefono.Usa("tap aggiungi.png", "type 1 Casa", "tap Seleziona...", "pull",
                "tap Centrale GSM 4 zone", "tap Salva");

            Assert.Matches("(?s)HUD: Download modelli in corso.*HUD chiuso.*- Centrale GSM 8 zone.*> pull\nHUD: Download in corso.*> tap Centrale GSM 4 zone\n=== Nuovo dispositivo.*Centrale GSM 4 zone.*- \\{1: ON\\} \\| Stato centrale", schermo);
            Assert.Equal(3, telefono.Db.GetModelli().Count);
            // The stored command text keeps xxxx; the PIN appears only in the sent SMS, as
            // InviaComandoELeggiRisposta checks.
            Assert.Equal("OUT1 ON xxxx", telefono.Db.GetDispositivi()[0].Modello.ListaComandi[1].SmsDaInviare);

            // The server is gone: the failed download is a toast, and the list is not left refreshing.
            server.Dispose();
            // With the stored models emptied, both tapping the model and pull reach the stopped
            // server, and each failure shows only its message as a toast.
            telefono.Db.SalvaListaModelli(new List<Models.Modello>());
            schermo = telefono.Usa("hold Casa Modifica", "tap Centrale GSM 4 zone", "pull");
            Assert.Matches("(?s)> tap Centrale GSM 4 zone\n.*TOAST: Connection refused.*> pull\n.*TOAST: Connection refused", schermo);
            Assert.DoesNotContain("ERRORE", schermo);
            Assert.DoesNotContain("aggiornamento in corso", schermo);
        }

        [Fact]
        public void ModificaComandi_InterruttoriEDescrizione()
        {
            var telefono = new Telefono();
            telefono.Centrale();

            // Stato is not modifiable, so toggle 1 is refused and its editor shows it read-only.
            // Toggle 2 turns Uscita off and toggle 3 turns Parziale on; the spaces around Notte
            // and after P2 are typed on purpose.
            var schermo = telefono.Usa("hold Casa Modifica", "toggle 1", "toggle 2", "tap Stato", "back", "tap Parziale",
                "type 1  Notte ", "type 2 xxxx P2 ", "tap Fatto", "toggle 3", "tap Salva");

            Assert.Matches("(?s)> toggle 1\nTOAST: Comando non disattivabile.*- \\{1: ON\\} \\| Stato\n- \\{2: OFF\\}.*=== Modifica comando ===\n.*\\[1: Stato\\] \\(non modificabile\\)", schermo);
            var comandi = telefono.Db.GetDispositivi()[0].Modello.ListaComandi;
            Assert.Equal(new[] { true, false, true }, comandi.Select(c => c.IsEnabled));
            // Both texts are saved trimmed: " Notte " becomes Notte and "xxxx P2 " becomes xxxx
            // P2.
            Assert.Equal(("Notte", "xxxx P2"), (comandi[2].Descrizione, comandi[2].SmsDaInviare));
        }

        [Fact]
        public void ModificaECancellaDispositivo()
        {
            var telefono = new Telefono();
            var id = telefono.Centrale().ID;

            var schermo = telefono.Usa("hold Casa Modifica", "type 1 Ufficio", "tap Salva");
            Assert.Contains("=== Modifica dispositivo", schermo);
            // Editing keeps the device's ID, so the save updates the row instead of adding one.
            Assert.Equal((id, "Ufficio"), (telefono.Db.GetDispositivi()[0].ID, telefono.Db.GetDispositivi()[0].Descrizione));

            schermo = telefono.Usa("hold Ufficio Cancella", "tap Sì");
            Assert.Matches("(?s)Cancellazione - Vuoi veramente cancellare Ufficio\\?.*TOAST: Dispositivo cancellato", schermo);
            // Only the final screen, the text after the last === header, is searched, because
            // earlier screens still list Ufficio.
            Assert.DoesNotContain("- Ufficio", schermo.Substring(schermo.LastIndexOf("===")));
            Assert.Empty(telefono.Db.GetDispositivi());
        }

        [Fact]
        public void ApriDispositivo_ComandiAbilitatiEPermessi()
        {
            var telefono = new Telefono();
            telefono.Centrale();
            // Vuoto is saved with no model or commands set, so tapping it only shows a toast.
            telefono.Db.SalvaDispositivo(new Models.Dispositivo { Descrizione = "Vuoto" });

            var schermo = telefono.Usa("tap Vuoto", "tap Casa");

            // Opening Casa requests SMS and then phone permission, which CrossPermissions grants
            // and prints. Only enabled commands are listed, so Parziale is absent.
            Assert.Matches("(?s)TOAST: Imposta i comandi per questo dispositivo.*Permesso concesso: Sms\nPermesso concesso: Phone\n=== Casa - Comandi.*- Stato\n- Uscita\n", schermo);
            Assert.DoesNotContain("Parziale", schermo);
        }

        [Fact]
        public void InviaComandoELeggiRisposta()
        {
            var telefono = new Telefono();
            telefono.Centrale();

            // Each xxxx becomes the PIN, so "xxxx OUT xxxx" with PIN 1234 is sent as "1234 OUT
            // 1234". A reply from another number leaves the screen waiting, while +393331234567
            // matches the stored 3331234567 and is shown with its time. After back, a reply from
            // the unit reopens its command screen.
            var schermo = telefono.Usa("tap Casa", "tap Uscita", "tap Sì", "sms 3339999999 Altro", "sms +393331234567 Uscita attiva",
                "back", "sms 3331234567 Di nuovo");

            Assert.Matches("(?s)Invio comando - Uscita\\? \\(Sì\\) \\(No\\).*SMS a 3331234567: 1234 OUT 1234\n.*In attesa di risposta dalla centrale\\.\\.\\.\n.*> sms 3339999999 Altro\n.*In attesa di risposta.*> sms \\+393331234567.*Uscita attiva\n\\d\\d/\\d\\d/\\d{4} \\d\\d:\\d\\d:\\d\\d\n- Stato.*> back\n=== Gestione.*> sms 3331234567 Di nuovo\n=== Casa - Comandi ===\n.*Di nuovo\n", schermo);
        }

        [Fact]
        public void ContattaAssistenza()
        {
            var telefono = new Telefono();
            telefono.Centrale();

            // --assistenza gives the number that the help link opens as a tel: URI.
            telefono.Argomenti = "--assistenza 0612345";
            var schermo = telefono.Usa("tap Casa", "tap Contattaci in caso di problemi");

            Assert.Contains("URI aperto: tel:0612345", schermo);
        }

        [Fact]
        public void RigeneraDatabase_DieciToccoVeloci()
        {
            var telefono = new Telefono(password: "1234");
            telefono.Centrale();

            // Tap n on the logo shows "Rigenera DB tra" 10 − n, so the tenth shows 0 and no toast
            // shows 7 or more. The rebuild then leaves no devices and a null password, so the menu
            // offers Imposta Password.
            var schermo = telefono.Usa(new[] { "type 1 1234", "tap Accedi" }.Concat(Enumerable.Repeat("tap logo.png", 10)).Append("menu").ToArray());

            Assert.Matches("(?s)TOAST: Rigenera DB tra 6\\.\\.\\..*TOAST: Rigenera DB tra 0\\.\\.\\.\nTOAST: Database rigenerato\n=== .*\nElenco Dispositivi\n\\[aggiungi.png\\]\n> menu.*- Imposta Password", schermo);
            Assert.DoesNotContain("Rigenera DB tra 7", schermo);
            Assert.Empty(telefono.Db.GetDispositivi());
            Assert.Null(telefono.Db.GetVG().passwordUsoApp);
        }

        [Fact]
        public void EsciDallApp_DaToolbarEConIndietro()
        {
            var telefono = new Telefono();

            // Both the toolbar exit.png and the back key ask for Uscita; No returns to a screen
            // and Sì closes the app.
            var schermo = telefono.Usa("tap exit.png", "tap No", "back", "tap Sì");

            Assert.Matches("(?s)> tap exit.png\nAVVISO: Uscita.*> tap No\n=== .*> back\nAVVISO: Uscita.*> tap Sì\nApp chiusa", schermo);
        }

        [Fact]
        public void SospensioneERipresa_NotificaEPasswordDiNuovo()
        {
            var telefono = new Telefono(password: "1234");
            telefono.Centrale();

            // While the app is asleep, an SMS from the unit becomes a notification. On resume,
            // that one notification is cleared and the password popup is shown again.
            var schermo = telefono.Usa("type 1 1234", "tap Accedi", "tap Casa", "sleep", "sms 3331234567 Allarme", "resume");

            Assert.Matches("(?s)> sms 3331234567 Allarme\nNOTIFICA: Risposta Centrale - Allarme.*> resume\nNotifiche cancellate: 1\n=== Popup ===\nPASSWORD DI ACCESSO", schermo);
        }
    }
}
