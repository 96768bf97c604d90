namespace Welsavio.FatturaElettronica.WebTec
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Database that holds T2_FattureElettroniche: SQL Server (0, the default) or Access (1).
    /// </summary>
    [ComVisible(true)]
    public enum WebTecTipoDB
    {
        Sql = 0,
        Access = 1
    }
}
