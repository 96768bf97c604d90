/*
 * Declares a dual COM interface with a fixed GUID, so COM clients can read and set these four
 * ritenuta fields by dispatch or vtable.
 */
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [Guid("6C080809-61E0-41BF-AF32-7A89CE8B0209"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiRitenuta
    {
        string TipoRitenuta { get; set; }

        double ImportoRitenuta { get; set; }

        double AliquotaRitenuta { get; set; }

        string CausalePagamento { get; set; }
    }
}
