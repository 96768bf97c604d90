using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.
    
    [ComVisible(true)]
    [Guid("e46e270d-f929-4105-8504-f90260a0ba86")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IScadenzaDoc
    {
        /// <summary>
        /// One payment instalment: its amount and due date.
        /// </summary>
        int IdDoc { get; set; }
        double ImportoRata { get; set; }
        System.DateTime ScadenzaRata { get; set; }
    }
}
