/*
 * COM-visible service choice. WebTec is 0, so it is the default.
 */
namespace Welsavio.FatturaElettronica
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum TipoServizio
    {
        FatturaPerTutti = 1,
        WebTec = 0
    }
}
