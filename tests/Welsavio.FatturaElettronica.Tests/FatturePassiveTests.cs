/*
 * Drives FatturePassive end to end against the local WebTec and database servers that the shared
 * Servizi fixture starts once for the whole class. xUnit builds a new instance per test, so each
 * test gets a fresh FatturePassive with its own archive folder. The SQLite database, however, is
 * shared by every test in the class. Results are checked through return codes, raised events,
 * files on disk and GestioneDatabase queries.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Welsavio.FatturaElettronica.Database;
using Welsavio.FatturaElettronica.FatturaPA;
using Xunit;

namespace Welsavio.FatturaElettronica.Tests
{
    /// <summary>
    /// FatturePassive as a COM host uses it: credentials set, then its members called.
    /// </summary>
    public class FatturePassiveTests : IClassFixture<Servizi>
    {
        private readonly Servizi servizi;
        private readonly FatturePassive fatture;

        public FatturePassiveTests(Servizi servizi)
        {
            this.servizi = servizi;
            // Credentials must be set before any member is called; each Credenziali call also
            // creates a separate archive folder.
            fatture = new FatturePassive { Credenziali = servizi.Credenziali() };
        }

        private static string Dati(string nome) => FatturaPATests.Dati(nome);

        [Fact]
        public void GeneraHtmlFatturaDaFile_ApreAncheIlFileFirmato()
        {
            // HTML generation also takes the signed file, which it unwraps before rendering; 1 is
            // the template style.
            string html = fatture.GeneraHtmlFatturaDaFile(Dati(FatturaPATests.Ordinaria + ".p7m"), 1);
            Assert.Contains("Manutenzione caldaia", html);
            Assert.Contains("Fornitore Prova S.r.l.", html);
        }

        [Fact]
        public void DeserializzaFatturaDaFile_Dettaglio_OrdinariaESemplificata()
        {
            // The id and receipt date passed in are copied onto the result unchanged.
            DatiDocumento ordinaria = fatture.DeserializzaFatturaDaFile_Dettaglio(Dati(FatturaPATests.Ordinaria), 5, new DateTime(2026, 11, 21));
            Assert.Equal((5, "FPR 1/26", 2, 132.0, new DateTime(2026, 11, 21)), (ordinaria.IdFattura, ordinaria.Numero, ordinaria.Righe.Length, ordinaria.ImportoTotaleDocumento, ordinaria.DataRicezione));

            DatiDocumento semplificata = fatture.DeserializzaFatturaDaFile_Dettaglio(Dati(FatturaPATests.Semplificata), 6, new DateTime(2026, 11, 25));
            Assert.Equal((6, "S-15", "Bar Centrale S.n.c.", 2), (semplificata.IdFattura, semplificata.Numero, semplificata.Fornitore.Denominazione, semplificata.Calce.Length));

            // This variant lets errors escape: a missing path throws FileNotFoundException, and
            // text that is not an invoice surfaces as InvalidOperationException.
            Assert.Throws<FileNotFoundException>(() => fatture.DeserializzaFatturaDaFile_Dettaglio(Dati("manca.xml"), 1, DateTime.Today));
            // Written under the fixture folder so that Dispose removes it.
            string rotta = Path.Combine(servizi.Cartella, "rotta.xml");
            File.WriteAllText(rotta, "non è una fattura");
            Assert.Throws<InvalidOperationException>(() => fatture.DeserializzaFatturaDaFile_Dettaglio(rotta, 1, DateTime.Today));
        }

        [Fact]
        public void DeserializzaFatturaDaFile_PassaIlDocumentoAllEventoDelSuoFormato()
        {
            DatiDocumento registrata = null, semplificata = null;
            // The handlers record which event fired; the file's format decides which one is
            // raised.
            fatture.RegistrareFattura += d => registrata = d;
            fatture.RegistrareFatturaSemplificata += d => semplificata = d;

            // 0 means success, and a signed file is unwrapped before its format is recognised.
            Assert.Equal(0, fatture.DeserializzaFatturaDaFile(Dati(FatturaPATests.Ordinaria + ".p7m"), 7, DateTime.Today));
            Assert.Equal(("FPR 1/26", 7), (registrata.Numero, registrata.IdFattura));
            Assert.Null(semplificata);

            Assert.Equal(0, fatture.DeserializzaFatturaDaFile(Dati(FatturaPATests.Semplificata), 8, DateTime.Today));
            Assert.Equal("S-15", semplificata.Numero);

            registrata = semplificata = null;
            // Unlike the _Dettaglio variant, a failure returns -1 instead of throwing, and neither
            // event fires.
            Assert.Equal(-1, fatture.DeserializzaFatturaDaFile(Dati("manca.xml"), 9, DateTime.Today));
            Assert.True(registrata == null && semplificata == null);
        }

        [Fact]
        public void SalvaAllegatiDaFile_ScriveGliAllegati()
        {
            string cartella = Path.Combine(servizi.Cartella, "allegati-" + Guid.NewGuid().ToString("N"));
            // Returns the number of attachments written and creates the target folder, which does
            // not exist beforehand; the decoded content must match the text below exactly.
            Assert.Equal(1, fatture.SalvaAllegatiDaFile(Dati(FatturaPATests.Ordinaria), cartella));
            Assert.Equal("Intervento del 20/11/2026, ore 2.", File.ReadAllText(Path.Combine(cartella, "dettaglio.txt")));
            // The simplified sample has no attachments, so 0 is returned and nothing is written.
            Assert.Equal(0, fatture.SalvaAllegatiDaFile(Dati(FatturaPATests.Semplificata), cartella));
        }

        [Fact]
        public void ScaricaNuoveFatture_RiscaricaXmlEAggiornaStato()
        {
            // Up to 21 November only the first two invoices were received.
            Assert.Equal(2, fatture.ScaricaNuoveFatture(0, new DateTime(2026, 11, 21)));
            // Raising the cutoff date brings in the third invoice. Calling again with 3 still
            // returns 3, and the search below still finds three records, so a repeated download
            // stores no duplicates.
            Assert.Equal(3, fatture.ScaricaNuoveFatture(2, new DateTime(2026, 11, 30)));
            Assert.Equal(3, fatture.ScaricaNuoveFatture(3, new DateTime(2026, 11, 30)));

            CredenzialiServizio credenziali = fatture.Credenziali;
            Assert.Equal(3, GestioneDatabase.RicercaFatturePassiveinDatabase(credenziali).NumeroRisultati);
            EstremiFattura fattura = GestioneDatabase.RicercaFatturainDatabase(credenziali, 3);
            // Record 3 is the simplified sample, the last one received, and its stored Xml equals
            // the file text unchanged.
            Assert.Equal(File.ReadAllText(Dati(FatturaPATests.Semplificata)), fattura.Xml);

            // The file written again gets a "_1" suffix and is placed under year and month folders
            // taken from the receipt date.
            Assert.Equal("IT09876543210_FSM01_1.xml", fatture.RiscaricaXmlFattura(3, fattura.NomeFileXml, fattura.DataRicezione.Value));
            Assert.True(File.Exists(Path.Combine(credenziali.PercorsoArchiviazioneXML, "2026", "11", "IT09876543210_FSM01_1.xml")));

            fattura.CodiceStatoAggiornato = StatoGestionale.Trasferita;
            // AggiornaStato stores CodiceStatoAggiornato as the new CodiceStatoGestionale, so the
            // filtered search afterwards returns only record 3.
            fatture.AggiornaStato(fattura);
            Assert.Equal(StatoGestionale.Trasferita, GestioneDatabase.RicercaFatturainDatabase(credenziali, 3).CodiceStatoGestionale);
            Assert.Equal(new[] { 3 }, GestioneDatabase.RicercaFatturePassiveinDatabase(credenziali, statoGestionale: StatoGestionale.Trasferita).ElencoRisultati.Select(f => f.IdFattura));
        }

        [Fact]
        public void ScaricaNuoveFatture_AccessoRifiutatoOArchivioNonScrivibile()
        {
            var rifiutato = new FatturePassive { Credenziali = servizi.Credenziali("sbagliata") };
            // A wrong WebTec password surfaces as WebException on both the bulk and the single
            // download.
            Assert.Throws<WebException>(() => rifiutato.ScaricaNuoveFatture(0, new DateTime(2026, 11, 30)));
            Assert.Throws<WebException>(() => rifiutato.RiscaricaXmlFattura(1, "a.xml", DateTime.Today));

            // A file where the archive folder should be: no invoice is stored, and the download does not report success.
            var senzaArchivio = new FatturePassive { Credenziali = servizi.Credenziali() };
            // Points the archive at the fixture's database file, which exists as a file, so
            // folders cannot be created under it.
            senzaArchivio.Credenziali.PercorsoArchiviazioneXML = Path.Combine(servizi.Cartella, "db.sqlite");
            Assert.Throws<InvalidOperationException>(() => senzaArchivio.ScaricaNuoveFatture(0, new DateTime(2026, 11, 30)));
        }
    }
}
