/*
 * Holds the outcome of a call for COM clients as plain settable properties: validity, send check,
 * error text, missing fields, and the identifiers and file name produced.
 */
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica
{
    [ComVisible(true)]
    [Guid("11B67585-BAD0-4746-8721-1C6E35B6AF87")]
    [ClassInterface(ClassInterfaceType.None)]
    public class EsitoChiamata : IEsitoChiamata
    {
        public bool Valido { get; set; }
        public bool VerificaInvio { get; set; }
        public string Errore { get; set; }
        public string[] CampiMancanti { get; set; }
        public int IdNotifica { get; set; }
        public int IdCodaInvio { get; set; }
        public int IdFattura { get; set; }
        public string NomeFileGenerato { get; set; }
    }
}
