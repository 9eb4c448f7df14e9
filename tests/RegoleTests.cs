/*
 * Checks the rules the jobs rest on: the Database calls, made directly on a fresh store, and the
 * timing of the logo countdown and of the reply warning, driven through the host.
 */
using IXVOFEN.Data;
using IXVOFEN.Models;
using Xunit;

namespace IXVOFEN.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RegoleTests
    {
        [Fact]
        public void Database_IdModelliImpostazioniERigenerazione()
        {
            // A store with no saved settings reads as not activated, with a null password.
            var db = new Telefono(attivata: false).Db;
            Assert.Equal((false, null), (db.GetVG().appAttivata, db.GetVG().passwordUsoApp));

            var casa = new Dispositivo { Descrizione = "Casa", Numero = "333", PIN = "1" };
            casa.Modello = new Modello { Descrizione = "M1" };
            casa.Modello.ListaComandi.Add(new Comando { Descrizione = "Stato", SmsDaInviare = "xxxx S", IsEnabled = true });
            // An insert returns a new positive ID, and saving the same object again returns that
            // ID, so it updates. The model and its commands come back intact, including the flag
            // changed after the first save.
            var id = db.SalvaDispositivo(casa);
            Assert.True(id > 0);
            Assert.NotEqual(id, db.SalvaDispositivo(new Dispositivo { Descrizione = "Ufficio" }));
            casa.Modello.ListaComandi[0].IsModificabile = true;
            Assert.Equal(id, db.SalvaDispositivo(casa));
            var letto = db.GetDispositivi().Single(d => d.ID == id);
            var comando = Assert.Single(letto.Modello.ListaComandi);
            Assert.Equal(("M1", "Stato", "xxxx S", true, true), (letto.Modello.Descrizione, comando.Descrizione, comando.SmsDaInviare, comando.IsEnabled, comando.IsModificabile));
            // Deleting returns 1 here and leaves only Ufficio.
            Assert.Equal(1, db.CancellaDispositivo(letto));
            Assert.Single(db.GetDispositivi());

            // Each SalvaListaModelli replaces the whole list, just as each SalvaVG replaces the
            // settings.
            db.SalvaListaModelli(new List<Modello> { new Modello { Descrizione = "A" }, new Modello { Descrizione = "B" } });
            db.SalvaListaModelli(new List<Modello> { casa.Modello });
            Assert.Equal("Stato", Assert.Single(db.GetModelli()).ListaComandi[0].Descrizione);

            db.SalvaVG(new TableVG { appAttivata = true, passwordUsoApp = "1234" });
            db.SalvaVG(new TableVG { appAttivata = true, passwordUsoApp = "9876" });
            Assert.Equal("9876", db.GetVG().passwordUsoApp);

            // RigeneraDB empties devices and models and restores the settings to the
            // not-activated, null-password state.
            db.RigeneraDB();
            Assert.Empty(db.GetDispositivi());
            Assert.Empty(db.GetModelli());
            Assert.Equal((false, null), (db.GetVG().appAttivata, db.GetVG().passwordUsoApp));
        }

        [Fact]
        public void RigeneraDatabase_NoveToccoOUnaPausaNonBastano()
        {
            var telefono = new Telefono();
            telefono.Centrale();

            // Nine taps reach "tra 1". After a 1.5 s gap, the tenth tap does not finish the
            // countdown, so nothing is deleted.
            var schermo = telefono.Usa(Enumerable.Repeat("tap logo.png", 9).Append("pausa 1500").Append("tap logo.png").ToArray());

            Assert.Contains("TOAST: Rigenera DB tra 1...", schermo);
            Assert.DoesNotContain("Rigenera DB tra 0", schermo);
            Assert.DoesNotContain("Database rigenerato", schermo);
            Assert.Single(telefono.Db.GetDispositivi());
        }

        [Fact]
        public void NessunaRisposta_AvvisoDopoTrentunoSecondi()
        {
            var telefono = new Telefono();
            telefono.Centrale();

            // pausa counts from when the screen after Sì is drawn: there is no warning by 28 s and
            // a warning by 33 s.
            var schermo = telefono.Usa("tap Casa", "tap Stato", "tap Sì", "pausa 28000");
            Assert.DoesNotContain("La centrale non ha risposto", schermo);

            schermo = telefono.Usa("tap Casa", "tap Stato", "tap Sì", "pausa 33000");
            Assert.Contains("TOAST: La centrale non ha risposto...", schermo);
        }
    }
}
