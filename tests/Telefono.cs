using System.Diagnostics;
using System.Text;
using IXVOFEN.Data;
using IXVOFEN.Models;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IXVOFEN.Tests
{
    /// <summary>
    /// Starts the app through host/, as README does, on its own database in a temporary app-data
    /// folder, and drives it with the host's inputs.
    /// </summary>
    public class Telefono
    {
        readonly string cartella = Directory.CreateTempSubdirectory("ixvofen-").FullName;
        public readonly Database Db;
        public int CodiceUscita;
        /// <summary>The host's command line.</summary>
        public string Argomenti = "";

        /// <param name="attivata">the test's own call that puts it behind the activation check</param>
        public Telefono(bool attivata = true, string password = null)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", cartella);
            Db = new Database();
            if (attivata)
                Db.SalvaVG(new TableVG { appAttivata = true, passwordUsoApp = password });
        }

        /// <summary>
        /// A stored unit with number 3331234567 and PIN 1234; by default a model with a command
        /// that cannot be turned off, one with "xxxx" twice and a disabled one.
        /// </summary>
        public Dispositivo Centrale(string nome = "Casa", params Comando[] comandi)
        {
            if (comandi.Length == 0)
                comandi = new[]
                {
                    new Comando { Descrizione = "Stato", SmsDaInviare = "xxxx STATO", IsEnabled = true },
                    new Comando { Descrizione = "Uscita", SmsDaInviare = "xxxx OUT xxxx", IsEnabled = true, IsModificabile = true },
                    new Comando { Descrizione = "Parziale", SmsDaInviare = "xxxx P1", IsModificabile = true },
                };
            var dispositivo = new Dispositivo { Descrizione = nome, Numero = "3331234567", PIN = "1234" };
            dispositivo.Modello = new Modello { Descrizione = "Centrale GSM", ListaComandi = comandi.ToList() };
            Db.SalvaDispositivo(dispositivo);
            return dispositivo;
        }

        /// <summary>
        /// Runs the inputs, then quit; "pausa N" waits until the last input's screen is drawn,
        /// then N ms. Returns all that the host printed.
        /// </summary>
        public string Usa(params string[] input)
        {
            var avvio = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "IXVOFEN.Host.dll") + " " + Argomenti)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            avvio.Environment["XDG_DATA_HOME"] = cartella;
            var uscita = new StringBuilder();
            int schermi = 0, inviati = 0;
            using var host = Process.Start(avvio);
            host.OutputDataReceived += (_, e) =>
            {
                lock (uscita)
                {
                    if (e.Data?.StartsWith("=== ") == true)
                        schermi++;
                    uscita.AppendLine(e.Data);
                }
            };
            host.BeginOutputReadLine();
            try
            {
                foreach (var riga in input.Append("quit"))
                {
                    if (riga.StartsWith("pausa "))
                    {
                        while (schermi <= inviati && !host.HasExited)
                            Thread.Sleep(50);
                        Thread.Sleep(int.Parse(riga.Substring(6)));
                    }
                    else
                    {
                        host.StandardInput.WriteLine(riga);
                        inviati++;
                    }
                }
            }
            catch (IOException)
            {
                // The app closed itself before all the input was read.
            }
            host.WaitForExit();
            CodiceUscita = host.ExitCode;
            return uscita.ToString();
        }
    }
}

namespace IXVOFEN.Tests
{
    /// <summary>
    /// The models server of README: python3 -m http.server on 127.0.0.1, on a free port, serving
    /// stubs/.
    /// </summary>
    public sealed class ServerModelli : IDisposable
    {
        readonly Process server;
        public readonly string Url;

        public ServerModelli()
        {
            var cartella = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(cartella, "stubs")))
                cartella = Path.GetDirectoryName(cartella);
            server = Process.Start(new ProcessStartInfo("python3", "-u -m http.server 0 --bind 127.0.0.1 --directory " + Path.Combine(cartella, "stubs"))
            {
                RedirectStandardOutput = true,
            });
            var porta = System.Text.RegularExpressions.Regex.Match(server.StandardOutput.ReadLine(), @"port (\d+)").Groups[1].Value;
            Url = "http://127.0.0.1:" + porta + "/modelli.json";
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
