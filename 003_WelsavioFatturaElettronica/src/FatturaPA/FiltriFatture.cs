using System;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// Filters of the received-invoices search, kept as JSON in Settings.Default.FiltriInterrogaPassive;
    /// a null filter is not applied.
    /// </summary>
    public class FiltriFatturePassive
    {
        public DateTime? DaDataRicezione { get; set; }
        public DateTime? ADataRicezione { get; set; }
        public string CfPivaFornitore { get; set; }
        public string NomeFornitore { get; set; }
        public DateTime? DaDataFattura { get; set; }
        public DateTime? ADataFattura { get; set; }
        public StatoGestionale? Stato { get; set; }
    }

    /// <summary>
    /// Filters of the sent-invoices window, kept as JSON in Settings.Default.FiltriInterrogaAttive.
    /// </summary>
    public class FiltriFattureAttive
    {
        public Stato? StatoSDI { get; set; }
    }
}
