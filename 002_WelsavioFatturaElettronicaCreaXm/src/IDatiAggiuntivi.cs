using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.

    [ComVisible(true)]
    [Guid("66a76ba2-eb5e-45f6-aab5-966e74e49fac")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiAggiuntivi
    {
        /// <summary>
        /// Tipo chooses the block written by InserisciDatiAggiuntivi: 0 order, 1 contract, 2
        /// agreement, 3 receipt, 4 linked invoice, 6 SAL.
        /// </summary>
        byte Tipo { get; set; }
        /// <summary>
        /// Comma-separated host line numbers (NRiga), or the phase reference when Tipo is 6.
        /// </summary>
        string RifNRiga { get; set; }
        string Ndocumento { get; set; }
        /// <summary>
        /// DateTime.MinValue means no date, and no Data element is written.
        /// </summary>
        System.DateTime DataDocumento { get; set; }
        string NumItem { get; set; }
        string CodiceCommessaConvenzione { get; set; }
        string CodiceCUP { get; set; }
        string CodiceCIG { get; set; }
    }
}
