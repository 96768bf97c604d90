using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.

    [ComVisible(true)]
    [Guid("337a75c4-4e75-47bc-99df-c544b464156b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAliquotaIvaDoc
    {
        /// <summary>
        /// One VAT-rate summary row of the document, filled in by the host through COM.
        /// </summary>
        string CodIva { get; set; }
        double Imponibile { get; set; }
        double Imposta { get; set; }
        string DesIva { get; set; }
        string Omaggi { get; set; }
        double Aliquota { get; set; }
        string NaturaPA { get; set; }
        bool SplitPayment { get; set; }
        double ScontoCalce { get; set; }
        string EsigibilitaIVA { get; set; }
    }
}
