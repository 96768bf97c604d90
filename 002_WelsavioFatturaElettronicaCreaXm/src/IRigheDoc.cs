using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.
    
    [ComVisible(true)]
    [Guid("5D27BDA5-28CF-4429-AEA7-92F35CB46E81")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRigheDoc
    {
        /// <summary>
        /// COM collection of the document lines; InserisciDatiAggiuntivi searches it by NRiga.
        /// </summary>
        void AddNew(RigaDoc rigaDoc);
        RigaDoc ItemAt(int index);
        RigaDoc[] ToArray();
    }
}
