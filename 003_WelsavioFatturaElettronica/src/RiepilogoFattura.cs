/*
 * Holds the summary of one invoice, with its parties, amount, ids and SDI and storage states, as a
 * COM-creatable class under a fixed GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so COM clients see only the
    /// IRiepilogoFattura members and bind through that interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1F021C99-F165-4E92-BF4A-CC113F05329E")]
    [ComVisible(true)]
    public class RiepilogoFattura : IRiepilogoFattura
    {
        public string Cedente { get; set; }

        public string CedenteCodiceFiscale { get; set; }

        public string CedentePartitaIva { get; set; }

        public string Cessionario { get; set; }

        public string CessionarioCodiceFiscale { get; set; }

        public DateTime DataFattura { get; set; }

        public int IdFattura { get; set; }

        /// <summary>
        /// IdSdi is a long, while IdFattura is an int, so the SDI id may go beyond the int range.
        /// </summary>
        public long IdSdi { get; set; }

        public double ImportoFattura { get; set; }

        public string NFattura { get; set; }

        public string IdWelsavio { get; set; }

        public Stato Stato { get; set; }

        public string DescrizioneStato { get; set; }

        public StatoConservazione StatoConservazione { get; set; }

        public string SiglaStatoConservazione { get; set; }

        public string TipoDoc { get; set; }

        /// <summary>
        /// Set by RiepilogoFatture.AddNew beside NFattura; not part of the COM interface.
        /// </summary>
        public string Suffisso { get; set; }
    }
}
