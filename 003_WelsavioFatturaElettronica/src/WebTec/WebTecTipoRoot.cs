namespace Welsavio.FatturaElettronica.WebTec
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Root of the WebTec API on the host: the desktop installation (0, the default) or the Azure
    /// one. Its name is the first segment of every request path.
    /// </summary>
    [ComVisible(true)]
    public enum WebTecTipoRoot
    {
        Desktop = 0,
        Azure = 1
    }
}
