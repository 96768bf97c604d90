using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.
    
    [ComVisible(true)]
    [Guid("CB9DEF40-7C44-4C12-83CA-AE3B7E8FE5AF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IElencoDatiAggiuntivi
    {
        /// <summary>
        /// COM collection of additional references, filtered by Tipo when the XML is written.
        /// </summary>
        void AddNew(DatiAggiuntivi datiAggiuntivi);
        DatiAggiuntivi ItemAt(int index);
        DatiAggiuntivi[] ToArray();
    }
}
