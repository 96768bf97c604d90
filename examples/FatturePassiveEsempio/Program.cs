/*
 * Command-line driver for FatturePassive. It builds one instance with fixed WebTec and SQL Server
 * credentials and an archive folder, and wires both registration events to console output. It then
 * dispatches on the first argument to download, re-download, update a state, parse a file, render
 * HTML or save attachments. Arguments after the command are read by position and parsed with
 * int.Parse, DateTime.Parse or Enum.Parse, so each command needs all of them present and well
 * formed. Exit code 2 means a missing or unknown command; evento returns whatever
 * DeserializzaFatturaDaFile returns.
 */
using System;
using System.IO;
using System.Linq;
using Welsavio.FatturaElettronica;
using Welsavio.FatturaElettronica.FatturaPA;
using Welsavio.FatturaElettronica.WebTec;

namespace FatturePassiveEsempio
{
    /// <summary>
    /// Does the host's part: creates FatturePassive with credentials that point at the stand-ins
    /// of stubs/ (WebTec on 127.0.0.1:18080, SQL Server on 127.0.0.1,14330, user demo/demo), with
    /// the archive in the folder "archivio", and calls the member that the command names.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Path.GetFullPath makes the archive path absolute under the current working
            // directory, so the scarica listing prints full paths.
            var fatture = new FatturePassive
            {
                Credenziali = new CredenzialiServizio
                {
                    Utente = "demo",
                    Password = "demo",
                    TipoServizio = TipoServizio.WebTec,
                    WebTecHostUrl = "http://127.0.0.1:18080",
                    WebTecRoot = WebTecTipoRoot.Desktop,
                    WebTecDbName = "Welsavio",
                    TipoDB = WebTecTipoDB.Sql,
                    StringaConnessione = "Server=127.0.0.1,14330;Database=Welsavio;User Id=sa;Password=stand-in;Encrypt=false",
                    PercorsoArchiviazioneXML = Path.GetFullPath("archivio")
                }
            };
            // Both handlers only print the document's Numero. Simplified invoices raise their own
            // event, separate from ordinary ones.
            fatture.RegistrareFattura += d => Console.WriteLine("Evento RegistrareFattura: " + d.Numero);
            fatture.RegistrareFatturaSemplificata += d => Console.WriteLine("Evento RegistrareFatturaSemplificata: " + d.Numero);

            // With no arguments the empty string falls to default and prints the usage text.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "scarica":
                    // args[1] is the last id already fetched, and the search runs up to today.
                    // After the download the whole archive tree is listed, sorted by path.
                    Console.WriteLine("Ultimo id: " + fatture.ScaricaNuoveFatture(int.Parse(args[1]), DateTime.Today));
                    foreach (string file in Directory.GetFiles(fatture.Credenziali.PercorsoArchiviazioneXML, "*", SearchOption.AllDirectories).OrderBy(f => f))
                        Console.WriteLine(file);
                    return 0;
                case "riscarica":
                    // The arguments are the invoice id, the file name and the reception date;
                    // DateTime.Parse reads the date with the current culture.
                    Console.WriteLine(fatture.RiscaricaXmlFattura(int.Parse(args[1]), args[2], DateTime.Parse(args[3])));
                    return 0;
                case "stato":
                    // Enum.Parse is case-sensitive here, so the state must match a StatoGestionale
                    // member name exactly.
                    fatture.AggiornaStato(new EstremiFattura { IdFattura = int.Parse(args[1]), CodiceStatoAggiornato = (StatoGestionale)Enum.Parse(typeof(StatoGestionale), args[2]) });
                    Console.WriteLine("Stato aggiornato");
                    return 0;
                case "dettaglio":
                    // The file is parsed with id 0 and today's date passed for the id and the
                    // reception date. The printout shows the header, the lines, the VAT summary
                    // and the payments.
                    DatiDocumento doc = fatture.DeserializzaFatturaDaFile_Dettaglio(args[1], 0, DateTime.Today);
                    // When Denominazione is null, the supplier's Cognome is printed instead.
                    Console.WriteLine($"{doc.TipoDocumento} {doc.Numero} del {doc.Data:yyyy-MM-dd}, {doc.Fornitore.Denominazione ?? doc.Fornitore.Cognome}, totale {doc.ImportoTotaleDocumento}");
                    foreach (DatiLinea riga in doc.Righe)
                        Console.WriteLine($"  {riga.NumeroLinea} {riga.Descrizione} {riga.PrezzoTotale} IVA {riga.AliquotaIVA} {riga.Natura}");
                    foreach (DatiCalce calce in doc.Calce)
                        Console.WriteLine($"  Riepilogo IVA {calce.AliquotaIva}: imponibile {calce.ImponibileImporto}, imposta {calce.Imposta} {calce.Natura}");
                    foreach (DatiPagamento pagamento in doc.Pagamenti)
                        Console.WriteLine($"  Pagamento {pagamento.ModalitaPagamentoDescrizione} {pagamento.ImportoPagamento} entro {pagamento.DataScadenzaPagamento}");
                    return 0;
                case "evento":
                    // The member's own int result becomes the process exit code.
                    return fatture.DeserializzaFatturaDaFile(args[1], 0, DateTime.Today);
                case "html":
                    // The optional third argument picks the style and is 0 when absent.
                    Console.WriteLine(fatture.GeneraHtmlFatturaDaFile(args[1], args.Length > 2 ? int.Parse(args[2]) : 0));
                    return 0;
                case "allegati":
                    // args[2] is the destination folder for the attachments of the file in
                    // args[1].
                    Console.WriteLine("Allegati salvati: " + fatture.SalvaAllegatiDaFile(args[1], args[2]));
                    return 0;
                default:
                    Console.WriteLine("Uso: FatturePassiveEsempio scarica <ultimoId> | riscarica <id> <nomeFile> <dataRicezione> | stato <id> <StatoGestionale>");
                    Console.WriteLine("                             | dettaglio <file> | evento <file> | html <file> [stile] | allegati <file> <cartella>");
                    return 2;
            }
        }
    }
}
