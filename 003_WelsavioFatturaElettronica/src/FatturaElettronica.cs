/*
 * Declares the COM-visible interfaces through which COM clients reach call results, invoice file
 * lists, notifications, received-invoice operations and invoice summaries. Each interface has a
 * fixed Guid. All of them except IFatturePassiveEvents are dual, so clients can bind early through
 * the vtable or late through IDispatch. IFatturePassiveEvents is dispatch-only, and its methods
 * carry fixed DispIds 1 to 3.
 */
#region Using Directives
using System;
using Welsavio.FatturaElettronica.FatturaPerTutti;
using Welsavio.FatturaElettronica.WebTec;
#endregion

namespace Welsavio.FatturaElettronica
{
    #region Interfaces

    /// <summary>
    /// The Guid is the interface's COM identity. Changing it, or reordering or inserting members of
    /// a dual interface, changes what compiled clients see and breaks them until they are rebuilt.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("A2129A3C-5983-484F-A699-E149A282AD98")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IEsitoChiamata
    {
        #region Properties
        /// <summary>
        /// In a dual interface the member order fixes the vtable slots, so new properties belong at
        /// the end.
        /// </summary>
        string Errore { get; set; }
        string[] CampiMancanti { get; set; }
        bool Valido { get; set; }
        bool VerificaInvio { get; set; }
        int IdNotifica { get; set; }
        int IdCodaInvio { get; set; }
        int IdFattura { get; set; }
        string NomeFileGenerato { get; set; }
        #endregion

    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("844B068F-57A0-41D8-9BE5-F23427CA8D3D")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IEstremiFileFattura
    {
        #region Properties
        int IdFattura { get; set; }
        string NomeFileXml { get; set; }
        #endregion
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("9362DB0B-8489-46B6-B021-281B60DB75AF")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IEstremiFileFatture
    {
        #region Methods
        void AddNew(int idFattura, string nomeFileXml);
        EstremiFileFattura ItemAt(int index);
        EstremiFileFattura[] ToArray();
        #endregion
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("1D9A3364-3530-4DBA-AC70-323ABBE3AD05")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IEstremiNotifica
    {
        #region Properties
        string TipoNotifica { get; set; }
        string DataInvio { get; set; }
        string OraInvio { get; set; }
        string DataRicezione { get; set; }
        string OraRicezione { get; set; }
        /// <summary>
        /// DescrizioneTipo has only a getter, so COM clients can read it but not set it.
        /// </summary>
        string DescrizioneTipo { get; }
        #endregion
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.Guid("87C55DF7-112E-4D94-8EC7-D0C691D296BF")]
    public interface IFatturePassive
    {

        #region Methods
        void InterrogaUI(bool dialog);
        void AnteprimaUI(bool dialog, string idFattura);
        void AggiornaStato(EstremiFattura Fattura);
        /// <summary>
        /// The default empty path is exposed to COM as an optional parameter, so clients may leave
        /// it out.
        /// </summary>
        void InterrogaCartellaUI(bool dialog, string percorsoCartella = "");
        void AggiornaElenco();
        string GeneraHtmlFatturaDaFile(string percorsoXml, int stileHtml);
        int DeserializzaFatturaDaFile(string percorsoXml, int idFattura, DateTime dataRicezione);
        Welsavio.FatturaElettronica.FatturaPA.DatiDocumento DeserializzaFatturaDaFile_Dettaglio(string percorsoXml, int idFattura, DateTime dataRicezione);
        int SalvaAllegatiDaFile(string percorsoXml, string cartellaDestinazione);
        /// <summary>
        /// Returning object means the result reaches COM clients as a VARIANT.
        /// </summary>
        object ScaricaNuoveFatture(int ultimoId, DateTime aData);
        string RiscaricaXmlFattura(int idFattura, string nomeFile, DateTime dataRicezione);

        #endregion

        #region Properties
        /// <summary>
        /// This is the same CredenzialiServizio type the database code reads for the database type,
        /// connection string, service settings and archive path.
        /// </summary>
        CredenzialiServizio Credenziali { get; set; }
        #endregion
    }

    /// <summary>
    /// InterfaceIsIDispatch makes the interface dispatch-only: its methods are reached only through
    /// IDispatch by the DispIds below, so the values 1, 2 and 3 must stay fixed.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("1ADD40E2-D5DB-4210-8852-53EF1CD514E1")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]

    public interface IFatturePassiveEvents
    {
        #region Methods
        [System.Runtime.InteropServices.DispId(1)]
        void ImportareFattura(Welsavio.FatturaElettronica.FatturaPA.DatiDocumento fatturaDaImportare);
        [System.Runtime.InteropServices.DispId(2)]
        void RegistrareFattura(Welsavio.FatturaElettronica.FatturaPA.DatiDocumento fatturaDaImportare);
        [System.Runtime.InteropServices.DispId(3)]
        void RegistrareFatturaSemplificata(Welsavio.FatturaElettronica.FatturaPA.DatiDocumento fatturaDaImportare);
        #endregion
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("1212E5DB-2E27-419C-A8D5-54FFCA89723E")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IRiepilogoFattura
    {

        #region Properties
        string Cedente { get; set; }
        string CedenteCodiceFiscale { get; set; }
        string CedentePartitaIva { get; set; }
        string Cessionario { get; set; }
        string CessionarioCodiceFiscale { get; set; }
        DateTime DataFattura { get; set; }
        int IdFattura { get; set; }
        long IdSdi { get; set; }
        double ImportoFattura { get; set; }
        string NFattura { get; set; }
        string IdWelsavio { get; set; }
        Stato Stato { get; set; }
        string DescrizioneStato { get; set; }
        StatoConservazione StatoConservazione { get; set; }
        string SiglaStatoConservazione { get; set; }
        string TipoDoc { get; set; }
        #endregion
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("6B8DDDC8-8B35-4A63-9C3C-C365A94B6B61")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IRiepilogoFatture
    {
        #region Properties
        /// <summary>
        /// Count is read-only. Together with ItemAt and ToArray, it lets COM clients walk the
        /// collection, since the interface exposes no enumerator.
        /// </summary>
        int Count { get; }
        #endregion

        #region Methods
        void Add(RiepilogoFattura item);
        void AddNew(string idWelsavio, string tipoDoc, DateTime dataFattura, string nFattura, string suffisso, double importoFattura, string cedente, string cedenteCodiceFiscale, string cedentePartitaIva, string cessionario, string cessionarioCodiceFiscale, int idFattura, int idSdi, Stato stato, StatoConservazione statoConservazione);
        void Clear();
        RiepilogoFattura[] ToArray();
        RiepilogoFattura ItemAt(int index);
        #endregion
    }
    #endregion
}
