using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Welsavio.FatturaElettronica.Database;
using Welsavio.FatturaElettronica.FatturaPA;
using Welsavio.FatturaElettronica.FatturaPerTutti;
using Welsavio.FatturaElettronica.WebTec;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// The received invoices for a COM host: it sets Credenziali, then downloads, stores, shows
    /// and reads invoices; the documents to register reach it through IFatturePassiveEvents.
    /// Methods that open a window are WPF; the others keep WPF types out of their bodies.
    /// </summary>
    [ComVisible(true)]
    [Guid("D6A1C3F2-5B7E-4A90-8C24-3E1F6B9D7A05")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IFatturePassiveEvents))]
    [ProgId("Welsavio.FatturaElettronica.FatturePassive")]
    public class FatturePassive : IFatturePassive
    {
        /// <summary>
        /// How many invoices one FatturaPerTutti call may import.
        /// </summary>
        private const int LimiteFatturePerTutti = 100;

        public delegate void FatturaDaImportareEventHandler(DatiDocumento fatturaDaImportare);

        public event FatturaDaImportareEventHandler ImportareFattura;
        public event FatturaDaImportareEventHandler RegistrareFattura;
        public event FatturaDaImportareEventHandler RegistrareFatturaSemplificata;

        public CredenzialiServizio Credenziali { get; set; }

        /// <summary>
        /// Refreshes the received-invoices window while it is open (set by InterrogaUI).
        /// </summary>
        private Func<Task> aggiornaElenco;

        public void InterrogaUI(bool dialog)
        {
            var finestra = new InterrogaRicevuteWindow(Credenziali);
            aggiornaElenco = finestra.AggiornaElencoDopoImport;
            finestra.Closed += (s, e) => aggiornaElenco = null;
            if (dialog)
                finestra.ShowDialog();
            else
                finestra.Show();
        }

        public void InterrogaCartellaUI(bool dialog, string percorsoCartella = "")
        {
            var finestra = new InterrogaRicevuteWindow(percorsoCartella, true);
            if (dialog)
                finestra.ShowDialog();
            else
                finestra.Show();
        }

        public void AnteprimaUI(bool dialog, string idFattura)
        {
            var finestra = new AnteprimaWindow(Credenziali, int.Parse(idFattura));
            if (dialog)
                finestra.ShowDialog();
            else
                finestra.Show();
        }

        public void AggiornaElenco()
        {
            aggiornaElenco?.Invoke();
        }

        public string GeneraHtmlFatturaDaFile(string percorsoXml, int stileHtml)
        {
            return FatturaHtmlGenerator.GeneraHtml(new FEUtility().LeggiFileFattura(percorsoXml), stileHtml);
        }

        public DatiDocumento DeserializzaFatturaDaFile_Dettaglio(string percorsoXml, int idFattura, DateTime dataRicezione)
        {
            return new FEUtility().DatiDocumentoDaFile(percorsoXml, idFattura, dataRicezione, out bool semplificata);
        }

        /// <summary>
        /// Hands the document to the host through RegistrareFattura, or RegistrareFatturaSemplificata
        /// for a simplified invoice; returns 0, or -1 when the file is missing or holds no
        /// invoice, with the error logged.
        /// </summary>
        public int DeserializzaFatturaDaFile(string percorsoXml, int idFattura, DateTime dataRicezione)
        {
            DatiDocumento documento;
            bool semplificata;
            try
            {
                documento = new FEUtility().DatiDocumentoDaFile(percorsoXml, idFattura, dataRicezione, out semplificata);
            }
            catch (Exception e)
            {
                Utility.LogEccezione(nameof(DeserializzaFatturaDaFile), e);
                return -1;
            }
            if (semplificata)
                RegistrareFatturaSemplificata?.Invoke(documento);
            else
                RegistrareFattura?.Invoke(documento);
            return 0;
        }

        /// <summary>
        /// Writes the attachments of the invoice file into the folder, under their own names, and
        /// returns how many there were.
        /// </summary>
        public int SalvaAllegatiDaFile(string percorsoXml, string cartellaDestinazione)
        {
            var fattura = new EstremiFattura { Xml = new FEUtility().LeggiFileFattura(percorsoXml) };
            fattura.DecodificaAllegati();
            Directory.CreateDirectory(cartellaDestinazione);
            foreach (var allegato in fattura.Allegati)
                File.WriteAllBytes(Path.Combine(cartellaDestinazione, allegato.Key), allegato.Value);
            return fattura.Allegati.Count;
        }

        /// <summary>
        /// Downloads the received invoices after ultimoId, up to the day aData, into the archive and
        /// T2_FattureElettroniche, and returns the new last id. When an invoice could not be stored
        /// it throws, with the error logged, so the host keeps its last id and fetches it again.
        /// </summary>
        public object ScaricaNuoveFatture(int ultimoId, DateTime aData)
        {
            if (Credenziali.TipoServizio == TipoServizio.FatturaPerTutti)
                return ScaricaDaFatturaPerTutti(ultimoId, aData);
            var servizio = new WebTecServiceProxy(Credenziali.WebTecHostUrl, Credenziali.WebTecRoot, Credenziali.WebTecDbName);
            WebTecFAEPassivaSearchResult ricerca = servizio.RicercaFatturePassive(Credenziali.Utente, Credenziali.Password, ultimoId, aData);
            if (!GestioneDatabase.ImportaPassiveDaIntermediarioPADigitale(Credenziali, ricerca, Credenziali.StringaConnessione))
                throw new InvalidOperationException("Alcune fatture non sono state importate: i dettagli sono in FatturaElettronica.log.");
            return ricerca.result.seq_FATTURE.Select(f => f.IdFattura).DefaultIfEmpty(ultimoId).Max();
        }

        /// <summary>
        /// FatturaPerTutti reports a failure in a message box, so this path runs only with WPF.
        /// </summary>
        private int ScaricaDaFatturaPerTutti(int ultimoId, DateTime aData)
        {
            var ultimaFattura = new EstremiFattura { IdFattura = ultimoId };
            new FatturaPerTuttiServiceProxy(Credenziali.WebTecHostUrl).RicercaImportaPassive(Credenziali, LimiteFatturePerTutti, aData.Year, ref ultimaFattura);
            return ultimaFattura.IdFattura;
        }

        public string RiscaricaXmlFattura(int idFattura, string nomeFile, DateTime dataRicezione)
        {
            return GestioneDatabase.SalvaXmlDaId(Credenziali, idFattura, nomeFile, dataRicezione);
        }

        public void AggiornaStato(EstremiFattura Fattura)
        {
            GestioneDatabase.AggiornaStatoGestionale(Credenziali, Fattura);
            Fattura.CodiceStatoGestionale = Fattura.CodiceStatoAggiornato;
        }
    }
}
