namespace Welsavio.FatturaElettronica
{
    using Welsavio.FatturaElettronica.WebTec;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Credenziali per l'accesso al servizio di stampa e/o spid
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("93958767-B447-4F6C-A698-1A55D0555F1D")]
    [ComVisible(true)]
    public class CredenzialiServizio : ICredenzialiServizio
    {
        /// <summary>
        /// Utente
        /// </summary>
        public string Utente { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Tipo servizio Smtp/solo WebTec/WebTec
        /// </summary>
        public TipoServizio TipoServizio { get; set; }

        /// <summary>
        /// Nome database Desktop WebTec o azure
        /// </summary>
        public string WebTecDbName { get; set; }

        /// <summary>
        /// Host Url
        /// </summary>
        public string WebTecHostUrl { get; set; }

        /// <summary>
        /// La radice di Inode.API
        /// </summary>
        public WebTecTipoRoot WebTecRoot { get; set; }

        /// <summary>
        /// Tipo database
        /// </summary>
        public WebTecTipoDB TipoDB { get; set; }

        /// <summary>
        /// La stringa di connessione che viene passa in senza modifiche a SQL Server
        /// </summary>
        public string StringaConnessione { get; set; }

        /// <summary>
        /// Indica lo zip di archiviazione in cui WebTec inserira i file xml
        /// all'atto della ricezione dal SDI via WebServices
        /// Se vuoto non archivia
        /// </summary>
        public string PercorsoArchiviazioneXML { get; set; }
    }
}
