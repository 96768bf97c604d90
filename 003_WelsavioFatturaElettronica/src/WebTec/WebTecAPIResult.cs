/*
 * Defines the response shapes of the WebTec calls as plain property bags. Each concrete result
 * derives from WebTecApiResult, which holds the error text, the request name and a result typed as
 * the empty WebTecInnerResult. Each one redeclares result with new so that it has the type of its
 * own nested InnerResult. Values are only stored: nothing here checks, converts or decodes them.
 */
using System;

namespace Welsavio.FatturaElettronica.WebTec
{
    /// <summary>
    /// The base result and each derived result are separate properties. A derived instance read
    /// through a WebTecApiResult reference shows the base one, which the derived setters never
    /// fill.
    /// </summary>
    abstract class WebTecApiResult
    {
        public string error { get; set; }
        public WebTecInnerResult result { get; set; }
        public string request_name { get; set; }
    }

    class WebTecdelFAEInCodaResult : WebTecApiResult
    {
        /// <summary>
        /// Reading through the derived type gives the typed ErrorCode and ErrorMsg instead of the
        /// memberless base result.
        /// </summary>
        public new InnerResult result { get; set; }

        internal class InnerResult : WebTecInnerResult
        {
            public string ErrorCode { get; set; }
            public string ErrorMsg { get; set; }
        }
    }

    class WebTecFAEAttivaSearchResult : WebTecApiResult
    {
        public new InnerResult result { get; set; }

        internal class InnerResult : WebTecInnerResult
        {
            public int NumeroTotale { get; set; }
            public int NumeroRecord { get; set; }
            public InvoiceData[] seq_FATTURE { get; set; }
        }

        internal class InvoiceData
        {
            public int IdFattura { get; set; }
            public string IdSDI { get; set; }
            public string Nomefile { get; set; }
            /// <summary>
            /// FatturaData is not nullable, so if it is never set it stays DateTime.MinValue rather
            /// than null.
            /// </summary>
            public DateTime FatturaData { get; set; }
            public string FatturaNumero { get; set; }
            public double FatturaImporto { get; set; }
            /// <summary>
            /// Sending date and time are kept here as separate strings, while the passive search
            /// holds reception date and time as DateTime? and TimeSpan?.
            /// </summary>
            public string InvioData { get; set; }
            public string InvioOra { get; set; }
            public string CedenteAnagrafica { get; set; }
            public string CedenteCodiceFiscale { get; set; }
            public string CedentePartitaIva { get; set; }
            public string CessionarioAnagrafica { get; set; }
            public string CessionarioCodiceFiscale { get; set; }
            /// <summary>
            /// Nullable, so a missing state code can be told apart from code 0.
            /// </summary>
            public int? CodiceStatoSdi { get; set; }
            public string StatoFatturaSdi { get; set; }
        }
    }

    class WebTecFAEGetStatusbyIdResult : WebTecApiResult
    {
        public new InnerResult result { get; set; }

        internal class InnerResult : WebTecInnerResult
        {
            public string StatoFattura { get; set; }
            public int? idfattura { get; set; }
            /// <summary>
            /// Unlike idfattura and CdanCodiceStatoFattura, this code is not nullable. When unset
            /// it reads 0 and cannot be told apart from a real 0.
            /// </summary>
            public int CodiceStatoFattura { get; set; }
            public string StatoEstesoFattura { get; set; }
            public int? CdanCodiceStatoFattura { get; set; }
            public string CdanStatoFattura { get; set; }
            public string DenominazioneCreditore { get; set; }
            public string CodiceFiscaleCreditore { get; set; }
            public string CodiceUfficio { get; set; }
            public string Id_SDI { get; set; }
            public string DataInvio { get; set; }
            /// <summary>
            /// Holds one entry per notification. The array stays null if it is never set, so check
            /// it before iterating.
            /// </summary>
            public DatiNotifica[] seq_NOTIFICA { get; set; }
            public string __clz { get; set; }
        }

        internal class DatiNotifica
        {
            public string TipoNotifica { get; set; }
            public string DataInvio { get; set; }
            public string OraInvio { get; set; }
            public string DataRicezione { get; set; }
            public string __clz { get; set; }
            public string OraRicezione { get; set; }
        }
    }

    class WebTecFAEGetXmlbyIdResult : WebTecApiResult
    {
        public new InnerResult result { get; set; }

        public class InnerResult : WebTecInnerResult
        {
            /// <summary>
            /// Both the file name and the content are plain strings here. No Base64 decoding
            /// happens in this class.
            /// </summary>
            public string NomeFileBase64 { get; set; }
            public string FileBase64 { get; set; }
            public string TipoXML { get; set; }
            public string Error { get; set; }
        }
    }

    class WebTecFAEImportCDANResult : WebTecApiResult
    {
        public new InnerResult result { get; set; }

        /// <summary>
        /// Derives from WebTecXmlInnerResult, like the send and verify results. idCoda and
        /// idNotifica are strings here, whereas the send result holds IdNotifica as int?.
        /// </summary>
        internal class InnerResult : WebTecXmlInnerResult
        {
            public string idCoda { get; set; }
            public string idNotifica { get; set; }
            public string Error { get; set; }
        }
    }

    class WebTecFAEPassivaSearchResult : WebTecApiResult
    {
        public new InnerResult result { get; set; }

        internal class InnerResult : WebTecInnerResult
        {
            public int NumeroTotale { get; set; }
            public int NumeroRecord { get; set; }
            public InvoiceData[] seq_FATTURE { get; set; }
            public string __clz { get; set; }
        }

        internal class InvoiceData
        {
            public int IdFattura { get; set; }
            public string IdSDI { get; set; }
            public string Nomefile { get; set; }
            public DateTime FatturaData { get; set; }
            public string FatturaNumero { get; set; }
            public double FatturaImporto { get; set; }
            /// <summary>
            /// Nullable, unlike FatturaData, so a missing reception date or time stays null.
            /// </summary>
            public DateTime? RicezioneData { get; set; }
            public TimeSpan? RicezioneOra { get; set; }
            public string CedenteAnagrafica { get; set; }
            public string CedenteCodiceFiscale { get; set; }
            public string CedentePartitaIva { get; set; }
            public string CessionarioAnagrafica { get; set; }
            public string CessionarioCodiceFiscale { get; set; }
            public string CessionarioPartitaIva { get; set; }
            public int? CodiceStatoGestionale { get; set; }
            public string StatoGestionale { get; set; }
            public string __clz { get; set; }
        }
    }

    class WebTecFAESendXmlResult : WebTecApiResult
    {
        public new InnerResult result { get; set; }

        internal class InnerResult : WebTecXmlInnerResult
        {
            public string Error { get; set; }
            /// <summary>
            /// NumRows and the ids are int?, so an absent value stays null rather than 0. ok and
            /// VerificaInvioRes are strings, not bool.
            /// </summary>
            public int? NumRows { get; set; }
            public int? idProgFattura_1 { get; set; }
            public int? idCodaInvio_1 { get; set; }
            public string nomeFileGenerato { get; set; }
            public int? IdNotifica { get; set; }
            public string ok { get; set; }
            public string VerificaInvioRes { get; set; }
            public string AllSez { get; set; }
            public string AllSez_Html { get; set; }
        }
    }

    class WebTecFAEVerifyXmlResult : WebTecApiResult
    {
        public new InnerResult result { get; set; }

        internal class InnerResult : WebTecXmlInnerResult
        {
            /// <summary>
            /// Has the same validation fields as the send result (NumRows, Error, AllSez,
            /// AllSez_Html) but none of its ids or its generated file name.
            /// </summary>
            public int? NumRows { get; set; }
            public string Error { get; set; }
            public string AllSez { get; set; }
            public string AllSez_Html { get; set; }
        }
    }

    /// <summary>
    /// Has no members of its own and only gives WebTecApiResult.result a common type. Code holding
    /// just this type cannot read any fields without casting to a nested InnerResult.
    /// </summary>
    abstract class WebTecInnerResult
    {

    }
}
