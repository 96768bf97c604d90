/*
 * Declares, as a dual COM interface, the SDI state of one invoice: whether it exists, its ids, the
 * creditor, the office code, the state and storage state each with a text form, and a read-only
 * notifications array.
 */
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica
{
    [ComVisible(true)]
    [Guid("FE538498-FB31-4034-AB1C-E00648A4443B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IStatoFattura
    {
        bool Esiste { get; set; }

        int IdFattura { get; set; }

        long IdSdi { get; set; }

        string DenominazioneCreditore { get; set; }

        string CodiceFiscaleCreditore { get; set; }

        string CodiceUfficio { get; set; }

        Stato Stato { get; set; }

        string DescrizioneStato { get; set; }

        StatoConservazione StatoConservazione { get; set; }

        string SiglaStatoConservazione { get; set; }

        EstremiNotifica[] Notifiche { get; }
    }
}
