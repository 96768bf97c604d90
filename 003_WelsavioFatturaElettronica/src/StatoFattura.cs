using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// COM callers see only IStatoFattura members; the fixed Guid must stay unchanged for
    /// registered clients. IdSdi is long here while RiepilogoFattura takes int, so large SDI ids
    /// fit only in this type. Notifiche has an internal setter, so outside the assembly it stays
    /// null until the library fills it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F750341A-4E06-48EC-89C0-DCE2C3E13C7E")]
    [ComVisible(true)]
    public class StatoFattura : IStatoFattura
    {
        /// <summary>
        /// Indica se la fattura esiste
        /// </summary>
        public bool Esiste { get; set; }

        /// <summary>
        /// Id della fattura
        /// </summary>
        public int IdFattura { get; set; }

        /// <summary>
        /// Id rilasciato dal sistema SDI
        /// </summary>
        public long IdSdi { get; set; }

        /// <summary>
        /// Denominazione di chi ha inviato la fattura
        /// </summary>
        public string DenominazioneCreditore { get; set; }

        /// <summary>
        /// Codice fiscale di chi ha inviato la fattura
        /// </summary>
        public string CodiceFiscaleCreditore { get; set; }

        /// <summary>
        /// Codice ufficio destinatario della fattura
        /// </summary>
        public string CodiceUfficio { get; set; }

        /// <summary>
        /// Stato della fattura
        /// </summary>
        public Stato Stato { get; set; }

        /// <summary>
        /// Descrizione dello stato della fattura
        /// </summary>
        public string DescrizioneStato { get; set; }

        /// <summary>
        /// Stato della conservazione della fattura
        /// </summary>
        public StatoConservazione StatoConservazione { get; set; }

        /// <summary>
        /// Sigla dello stato della conservazione della fattura
        /// </summary>
        public string SiglaStatoConservazione { get; set; }

        /// <summary>
        /// Notifiche attinenti allo stato della fattura
        /// </summary>
        public EstremiNotifica[] Notifiche { get; internal set; }
    }
}
