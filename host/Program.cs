// The start of IXVOFEN here, where there is no phone: host/ is the stand-in for the phone's platform.
// Usage: IXVOFEN.Host [--url URL_MODELLI] [--assistenza NUMERO] [--assistenza-attivazione NUMERO]
// then one input a line (see README); "quit" ends it.
using System;
using IXVOFEN;
using IXVOFEN.Host;

for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--url": VariabiliGlobali.urlDownloadModelli = args[i + 1]; break;
        case "--assistenza": VariabiliGlobali.NumeroAssistenza = args[i + 1]; break;
        case "--assistenza-attivazione": VariabiliGlobali.NumeroAssistenzaAttivazione = args[i + 1]; break;
    }
}

var telefono = new Telefono();
string riga;
while ((riga = Console.ReadLine()) != null && riga.Trim() != "quit")
    telefono.Esegui(riga.Trim());
