using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.
    
    [ComVisible(true)]
    [Guid("ED060657-7EAE-48CB-A41C-AA45478212F7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IClassiGeneriche
    {
        /// <summary>
        /// COM collection of ClasseGenerica records; ItemAt takes an index and ToArray returns the
        /// whole list.
        /// </summary>
        void AddNew(ClasseGenerica classegenerica);
        ClasseGenerica ItemAt(int index);
        ClasseGenerica[] ToArray();
    }
}
