/*
 * Declares, as a dual COM interface with a fixed GUID, the settings a host gives the services:
 * login, service type, WebTec host, root and database name, database type, connection string and
 * XML archive path.
 */
namespace Welsavio.FatturaElettronica
{
    using Welsavio.FatturaElettronica.WebTec;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("0C6F3E0B-5D0A-4C55-9A1E-4E8B7C2D6F13")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICredenzialiServizio
    {
        string Utente { get; set; }
        string Password { get; set; }
        TipoServizio TipoServizio { get; set; }
        string WebTecDbName { get; set; }
        string WebTecHostUrl { get; set; }
        WebTecTipoRoot WebTecRoot { get; set; }
        WebTecTipoDB TipoDB { get; set; }
        string StringaConnessione { get; set; }
        string PercorsoArchiviazioneXML { get; set; }
    }
}
