/*
 * Tests of GestioneDatabase and WebTecServiceProxy against the WebTec service and the database
 * that Servizi provides. The shared Importazione fixture runs one search from id 0 and one import.
 * Most tests then read the archive folders and the T2_FattureElettroniche rows that import left.
 * Other tests re-download XML by id, query the service for an invoice state, and read UTF-16 and
 * missing archive files.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Welsavio.FatturaElettronica.Database;
using Welsavio.FatturaElettronica.WebTec;
using Xunit;

namespace Welsavio.FatturaElettronica.Tests
{
    /// <summary>
    /// The received invoices fetched from WebTec into the archive and T2_FattureElettroniche, and
    /// searched there, against the stand-ins. The import runs once, in the constructor of the
    /// class data, and the tests read what it left.
    /// </summary>
    public class ArchivioTests : IClassFixture<ArchivioTests.Importazione>
    {
        public sealed class Importazione : IDisposable
        {
            /// <summary>
            /// Servizi owns the running services; xUnit disposes the fixture, and with it Servizi,
            /// after every test of the class has run.
            /// </summary>
            public readonly Servizi Servizi = new Servizi();
            public readonly CredenzialiServizio Credenziali;
            public readonly bool Esito;

            public Importazione()
            {
                Credenziali = Servizi.Credenziali();
                var proxy = new WebTecServiceProxy(Credenziali.WebTecHostUrl, Credenziali.WebTecRoot, Credenziali.WebTecDbName);
                // ultimoId 0 asks for ids from 1, since RicercaFatturePassive adds one, and the
                // fixed end date includes all three invoices the tests expect.
                WebTecFAEPassivaSearchResult ricerca = proxy.RicercaFatturePassive(Credenziali.Utente, Credenziali.Password, 0, new DateTime(2026, 11, 30));
                // The import's boolean result is stored and asserted in a test, so a false result
                // fails one test instead of every test.
                Esito = GestioneDatabase.ImportaPassiveDaIntermediarioPADigitale(Credenziali, ricerca, Credenziali.StringaConnessione);
            }

            public void Dispose() => Servizi.Dispose();
        }

        private readonly Importazione importazione;
        private CredenzialiServizio Credenziali => importazione.Credenziali;

        public ArchivioTests(Importazione importazione)
        {
            this.importazione = importazione;
        }

        [Fact]
        public void ImportaPassive_ArchiviaGliXmlConNomiUniciEInserisceLeRighe()
        {
            Assert.True(importazione.Esito);
            // Archived files go into year and two-digit month subfolders of
            // PercorsoArchiviazioneXML, taken from the reception date, as LeggiFileXML shows
            // further down.
            string novembre = Path.Combine(Credenziali.PercorsoArchiviazioneXML, "2026", "11");
            // The signed file keeps its plain name, made unique beside the plain file of the same name.
            Assert.Equal(new[] { "IT01234567890_FPR01.xml", "IT01234567890_FPR01_1.xml", "IT09876543210_FSM01.xml" },
                Directory.GetFiles(novembre).Select(Path.GetFileName).OrderBy(n => n));
            // The _1 file holds the XML taken out of the signed file, and its text equals the
            // plain ordinary sample.
            Assert.Equal(File.ReadAllText(FatturaPATests.Dati(FatturaPATests.Ordinaria)), File.ReadAllText(Path.Combine(novembre, "IT01234567890_FPR01_1.xml")));

            RisultatoRicerca tutte = GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali);
            Assert.Equal(3, tutte.NumeroRisultati);
            // Id 2 is the invoice that arrived signed.
            EstremiFattura firmata = tutte.ElencoRisultati.Single(f => f.IdFattura == 2);
            // Intermediario and the supplier fields are compared as one tuple, so a mismatch shows
            // all six values at once.
            Assert.Equal((1, "Fornitore Prova S.r.l.", "01234567890", "FPR 1/26", 132.0, new DateTime(2026, 11, 20)),
                (firmata.Intermediario, firmata.Cedente, firmata.CedenteCodiceFiscale, firmata.NFattura, firmata.ImportoFattura, firmata.DataFattura));
            // Reception date and time are stored in separate fields, and an imported invoice
            // starts as DaGestire.
            Assert.Equal(("IT01234567890_FPR01_1.xml", Servizi.Ricezione2.Date, Servizi.Ricezione2.TimeOfDay, StatoGestionale.DaGestire),
                (firmata.NomeFileXml, firmata.DataRicezione.Value, firmata.OraRicezione.Value, firmata.CodiceStatoGestionale));
        }

        [Fact]
        public void SalvaXmlDaId_RiscaricaLXmlNellArchivioConUnNomeLibero()
        {
            var credenziali = importazione.Servizi.Credenziali();
            string cartella = Path.Combine(credenziali.PercorsoArchiviazioneXML, "2026", "11");

            // The first call returns the plain name, so this archive does not yet hold the
            // imported files. The .p7m suffix is dropped, and the second call with the same name
            // gets _1.
            Assert.Equal("IT01234567890_FPR01.xml", GestioneDatabase.SalvaXmlDaId(credenziali, 2, "IT01234567890_FPR01.xml.p7m", Servizi.Ricezione2));
            Assert.Equal("IT01234567890_FPR01_1.xml", GestioneDatabase.SalvaXmlDaId(credenziali, 2, "IT01234567890_FPR01.xml.p7m", Servizi.Ricezione2));
            Assert.Equal(File.ReadAllText(FatturaPATests.Dati(FatturaPATests.Ordinaria)), File.ReadAllText(Path.Combine(cartella, "IT01234567890_FPR01_1.xml")));
            // A plain .xml name is kept as it is.
            Assert.Equal("IT09876543210_FSM01.xml", GestioneDatabase.SalvaXmlDaId(credenziali, 3, "IT09876543210_FSM01.xml", Servizi.Ricezione3));

            // A wrong password and an unknown id both surface as WebException.
            Assert.Throws<WebException>(() => GestioneDatabase.SalvaXmlDaId(importazione.Servizi.Credenziali("sbagliata"), 1, "a.xml", Servizi.Ricezione1));
            Assert.Throws<WebException>(() => GestioneDatabase.SalvaXmlDaId(credenziali, 99, "a.xml", Servizi.Ricezione1));
        }

        [Fact]
        public void RicercaFatturePassive_PerDataFornitoreEStato_ConLaDataFinaleInclusa()
        {
            // The end date is a whole day: the invoice received at 18:45 is in.
            RisultatoRicerca giorno = GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali, new DateTime(2026, 11, 21), new DateTime(2026, 11, 21));
            Assert.Equal(new[] { 1, 2 }, giorno.ElencoRisultati.Select(f => f.IdFattura).OrderBy(i => i));

            // A start date alone leaves the end open, and only invoice 3 is received from then on.
            Assert.Equal(new[] { 3 }, GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali, new DateTime(2026, 11, 22)).ElencoRisultati.Select(f => f.IdFattura));
            // The supplier name matches although it is given in lower case.
            Assert.Equal(new[] { 3 }, GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali, nomeFornitore: "bar centrale").ElencoRisultati.Select(f => f.IdFattura));
            Assert.Equal(2, GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali, cfPivaFornitore: "01234567890").NumeroRisultati);
            Assert.Equal(3, GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali, statoGestionale: StatoGestionale.DaGestire).NumeroRisultati);
            // Trasferita finds nothing, because the imported invoices are all in DaGestire.
            Assert.Equal(0, GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali, statoGestionale: StatoGestionale.Trasferita).NumeroRisultati);
            // Invoice-date filters work apart from reception dates: only invoice 3 carries that
            // invoice date.
            Assert.Equal(new[] { 3 }, GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali, daDataFattura: new DateTime(2026, 11, 22), aDataFattura: new DateTime(2026, 11, 22)).ElencoRisultati.Select(f => f.IdFattura));
        }

        [Fact]
        public void RicercaFatturainDatabase_TrovaLaFatturaImportataConIlSuoXml()
        {
            EstremiFattura fattura = GestioneDatabase.RicercaFatturainDatabase(Credenziali, 3);
            Assert.Equal(("IT09876543210_FSM01.xml", "S-15"), (fattura.NomeFileXml, fattura.NFattura));
            // Xml is filled from the archived file and equals the simplified sample.
            Assert.Equal(File.ReadAllText(FatturaPATests.Dati(FatturaPATests.Semplificata)), fattura.Xml);

            fattura = GestioneDatabase.RicercaFatturainDatabase(Credenziali, 1);
            // DecodificaAllegati is called before HaAllegati and Allegati, which is keyed by
            // attachment file name, are read.
            fattura.DecodificaAllegati();
            Assert.True(fattura.HaAllegati);
            Assert.Equal("Intervento del 20/11/2026, ore 2.", Encoding.ASCII.GetString(fattura.Allegati["dettaglio.txt"]));

            // An unknown id gives null, not an exception.
            Assert.Null(GestioneDatabase.RicercaFatturainDatabase(Credenziali, 99));
        }

        [Fact]
        public void OttieniStatoFattura_DaStatoENotifiche()
        {
            var proxy = new WebTecServiceProxy(Credenziali.WebTecHostUrl, Credenziali.WebTecRoot, Credenziali.WebTecDbName);

            StatoFattura stato = proxy.OttieniStatoFattura(Servizi.Utente, Servizi.Password, 2);
            // IdSdi arrives from the service as text and is parsed into a long.
            Assert.Equal((true, 2, 100002L, Stato.ConsegnataADestinatario, "Mario Rossi"), (stato.Esiste, stato.IdFattura, stato.IdSdi, stato.Stato, stato.DenominazioneCreditore));
            EstremiNotifica notifica = Assert.Single(stato.Notifiche);
            // DescrizioneTipo comes from the notification type, while dates and times stay the
            // strings the service sent.
            Assert.Equal(("Ricevuta di consegna", "2026-11-21", "18:45:00"), (notifica.DescrizioneTipo, notifica.DataRicezione, notifica.OraRicezione));

            // An id the service does not know gives Esiste false instead of an exception, whereas
            // a wrong password does throw.
            Assert.False(proxy.OttieniStatoFattura(Servizi.Utente, Servizi.Password, 99).Esiste);
            Assert.Throws<WebException>(() => proxy.OttieniStatoFattura(Servizi.Utente, "sbagliata", 2));
        }

        [Fact]
        public void LeggiFileXML_RiconosceUTF16EFileMancanti()
        {
            var fattura = new EstremiFattura { NomeFileXml = "utf16.xml", DataRicezione = new DateTime(2026, 2, 3) };
            string cartella = Directory.CreateDirectory(Path.Combine(Credenziali.PercorsoArchiviazioneXML, "2026", "02")).FullName;
            string xml = "<a>Perché</a>";

            File.WriteAllBytes(Path.Combine(cartella, "utf16.xml"), Encoding.Unicode.GetBytes(xml));
            // Little-endian UTF-16 written without a BOM is still recognized.
            Assert.Equal(xml, GestioneDatabase.LeggiFileXML(Credenziali, fattura));
            File.WriteAllBytes(Path.Combine(cartella, "utf16.xml"), Encoding.BigEndianUnicode.GetPreamble().Concat(Encoding.BigEndianUnicode.GetBytes(xml)).ToArray());
            // With a big-endian BOM the text is decoded, but the BOM remains as U+FEFF at the
            // start of the result.
            Assert.Equal("\uFEFF" + xml, GestioneDatabase.LeggiFileXML(Credenziali, fattura));

            fattura.NomeFileXml = "manca.xml";
            // A missing file gives an empty string instead of an exception.
            Assert.Equal("", GestioneDatabase.LeggiFileXML(Credenziali, fattura));
        }
    }
}
