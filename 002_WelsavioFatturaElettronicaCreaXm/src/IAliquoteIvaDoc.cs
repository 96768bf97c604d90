using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.

    [ComVisible(true)]
    [Guid("11C03FF9-8D9D-401A-A2CB-08D1F51361FE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAliquoteIvaDoc
    {
        /// <summary>
        /// COM collection of the invoice's VAT-rate summaries.
        /// </summary>
        void AddNew(AliquotaIvaDoc aliquotaIvaDoc);
        AliquotaIvaDoc ItemAt(int index);
        AliquotaIvaDoc[] ToArray();
    }
}
