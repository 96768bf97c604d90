using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.
    
    [ComVisible(true)]
    [Guid("DAB9315C-EE0D-46A1-9BDC-E8011F92FD81")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IScadenzeDoc
    {
        /// <summary>
        /// COM collection of the document's payment instalments.
        /// </summary>
        void AddNew(ScadenzaDoc scadenzaDoc);
        ScadenzaDoc ItemAt(int index);
        ScadenzaDoc[] ToArray();
    }
}
