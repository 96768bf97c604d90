using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Welsavio.FatturaElettronica.FatturaPA;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// One received invoice as a row of T2_FattureElettroniche (Dapper maps the SELECT columns by
    /// name), with its XML and attachments once they are read.
    /// </summary>
    [ComVisible(true)]
    [Guid("B2F1B8E4-7A3C-4E8D-9C61-3D5A2E9F0B74")]
    public class EstremiFattura
    {
        public int Intermediario { get; set; }
        /// <summary>
        /// The intermediary's id of the invoice (IdIntermediario).
        /// </summary>
        public int IdFattura { get; set; }
        public string Cedente { get; set; }
        public string CedenteCodiceFiscale { get; set; }
        public string TipoDocumento { get; set; }
        public DateTime DataFattura { get; set; }
        public double ImportoFattura { get; set; }
        public string NFattura { get; set; }
        public string NomeFileXml { get; set; }
        public DateTime? DataRicezione { get; set; }
        public TimeSpan? OraRicezione { get; set; }
        public StatoGestionale CodiceStatoGestionale { get; set; }
        /// <summary>
        /// The management state chosen by the user; AggiornaStato stores it.
        /// </summary>
        public StatoGestionale CodiceStatoAggiornato { get; set; }
        public string Xml { get; set; }
        /// <summary>
        /// Attachment name to content, filled from Xml by DecodificaAllegati.
        /// </summary>
        public Dictionary<string, byte[]> Allegati { get; set; } = new Dictionary<string, byte[]>();

        public bool HaAllegati => Allegati != null && Allegati.Count > 0;

        /// <summary>
        /// Fills Allegati from the Allegati blocks of every body of the ordinary invoice in Xml; a
        /// simplified invoice or no XML leaves it empty.
        /// </summary>
        public void DecodificaAllegati()
        {
            Allegati = new Dictionary<string, byte[]>();
            if (string.IsNullOrEmpty(Xml) || Xml.Contains("FatturaElettronicaSemplificata"))
                return;
            foreach (FatturaElettronicaBodyType body in new FEUtility().FatturaElettronicaDaDatiXml(Xml).FatturaElettronicaBody ?? new FatturaElettronicaBodyType[0])
                foreach (AllegatiType allegato in body.Allegati ?? new AllegatiType[0])
                    Allegati[allegato.NomeAttachment] = allegato.Attachment;
        }
    }
}
