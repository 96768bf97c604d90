/*
 * Handling states numbered -1 to 4. No member has 0, which is the type's default value.
 */
namespace Welsavio.FatturaElettronica
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum StatoGestionale
    {
        DaGestire = -1,
        DaTrasferire = 3,
        InGestione = 1,
        Trasferita = 4,
        Respinta = 2
    }
}
