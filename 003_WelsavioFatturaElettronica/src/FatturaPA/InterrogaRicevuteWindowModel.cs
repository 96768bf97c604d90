using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Welsavio.FatturaElettronica.Database;
using Welsavio.FatturaElettronica.Properties;
using Welsavio.FatturaElettronica.View.ViewModel;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// View model of InterrogaRicevuteWindow: the received invoices found in the invoice database
    /// with the filters, or the invoice files of a local folder.
    /// </summary>
    public class InterrogaRicevuteWindowModel : AnteprimaWindowModelBase
    {
        public FiltriFatturePassive Filtri { get; } = JsonConvert.DeserializeObject<FiltriFatturePassive>(Settings.Default.FiltriInterrogaPassive ?? "") ?? new FiltriFatturePassive();

        public Array Stati => Enum.GetValues(typeof(StatoGestionale));

        public string PercorsoCartellaLocale { get; set; }

        public bool FattureLocaliRicevute { get; set; }

        public event EventHandler<ConfirmationEventArgs> ArchiviareFattura;

        /// <summary>
        /// In remote mode (with credentials) a change of the state filter searches again.
        /// </summary>
        public InterrogaRicevuteWindowModel()
        {
            Filtri.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FiltriFatturePassive.Stato) && Credenziali != null)
                    Interroga();
            };
        }

        /// <summary>
        /// Setting the credentials, as the remote window does when it is built, searches with them.
        /// </summary>
        public override CredenzialiServizio Credenziali
        {
            get => base.Credenziali;
            set
            {
                base.Credenziali = value;
                Interroga();
            }
        }

        /// <summary>
        /// Runs InterrogaAsync from a setter; its errors go to UnhandledException.
        /// </summary>
        async void Interroga()
        {
            try
            {
                await InterrogaAsync();
            }
            catch (Exception ex)
            {
                OnUnhandledException(ex);
            }
        }

        /// <summary>
        /// Searches the invoice database with the filters, which are saved for the next time.
        /// </summary>
        public async Task InterrogaAsync()
        {
            Settings.Default.FiltriInterrogaPassive = JsonConvert.SerializeObject(Filtri);
            Settings.Default.Save();
            try
            {
                IsBusy = true;
                RisultatoRicerca risultato = await Task.Run(() => GestioneDatabase.RicercaFatturePassiveinDatabase(Credenziali,
                    Filtri.DaDataRicezione, Filtri.ADataRicezione, Filtri.CfPivaFornitore, Filtri.NomeFornitore, Filtri.DaDataFattura, Filtri.ADataFattura, null, Filtri.Stato));
                Risultato = new ObservableCollection<EstremiFattura>(risultato.ElencoRisultati);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Lists the invoice files (.xml, .p7m) of PercorsoCartellaLocale, numbered in name order,
        /// with their XML ready for the preview.
        /// </summary>
        public ICommand CaricaElencoLocaleCommand => new RelayCommand(o =>
        {
            try
            {
                Risultato = new ObservableCollection<EstremiFattura>(ElencoLocale(PercorsoCartellaLocale));
            }
            catch (Exception ex)
            {
                OnUnhandledException(ex);
            }
        }, o => !IsBusy);

        internal static EstremiFattura[] ElencoLocale(string cartella)
        {
            var fe = new FEUtility();
            return Directory.GetFiles(cartella).Where(f => f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".p7m", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select((percorso, i) =>
                {
                    string xml = fe.LeggiFileFattura(percorso);
                    DatiDocumento doc = fe.DatiDocumentoDaXml(xml, i + 1, File.GetLastWriteTime(percorso), out bool semplificata);
                    return new EstremiFattura
                    {
                        IdFattura = doc.IdFattura,
                        Cedente = doc.Fornitore.Denominazione ?? (doc.Fornitore.Nome + " " + doc.Fornitore.Cognome).Trim(),
                        CedenteCodiceFiscale = doc.Fornitore.CodiceFiscale ?? doc.Fornitore.PartitaIVA,
                        TipoDocumento = doc.TD ?? doc.TipoDocumento,
                        DataFattura = doc.Data,
                        ImportoFattura = doc.ImportoTotaleDocumento,
                        NFattura = doc.Numero,
                        NomeFileXml = Path.GetFileName(percorso),
                        DataRicezione = doc.DataRicezione.Date,
                        Xml = xml
                    };
                }).ToArray();
        }
    }
}
