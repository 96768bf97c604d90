using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.

    [ComVisible(true)]
    [Guid("3602172A-33F5-4DAF-86B3-7DB772341E58")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IVerificaDatiDoc
    {
        /// <summary>
        /// Returns the check result for the given document as a string.
        /// </summary>
        string Esito(TestataDoc testataDoc);
    }

}
