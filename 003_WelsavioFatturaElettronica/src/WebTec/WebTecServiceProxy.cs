using System;
using System.Linq;
using System.Net;
using RestSharp;
using Welsavio.FatturaElettronica.FatturaPA;
using static Newtonsoft.Json.JsonConvert;

namespace Welsavio.FatturaElettronica.WebTec
{
    /// <summary>
    /// Client of the WebTec REST service. Every call is a POST to HostUrl/{root}/{request name}
    /// whose JSON body carries the user, the password, the database name and the call's
    /// parameters; the reply is one of the WebTec*Result shapes, and its error field carries a
    /// refusal, which is thrown as a WebException.
    /// </summary>
    class WebTecServiceProxy
    {
        public WebTecServiceProxy(string hostUrl, WebTecTipoRoot root, string dbName)
        {
            this.HostUrl = hostUrl;
            this.Root = root;
            this.DbName = dbName;
        }

        internal string HostUrl { get; }

        internal WebTecTipoRoot Root { get; }

        internal string DbName { get; }

        private T Chiama<T>(string nomeRichiesta, string utente, string password, object parametri) where T : WebTecApiResult
        {
            var client = new RestClient(HostUrl);
            var request = new RestRequest($"/{Root}/{nomeRichiesta}", Method.POST);
            request.AddParameter("application/json", SerializeObject(new { Utente = utente, Password = password, DbName, Parametri = parametri }), ParameterType.RequestBody);
            var response = client.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
                throw new WebException("WebTec " + nomeRichiesta + ": " + (response.ErrorMessage ?? response.StatusDescription), response.ErrorException);
            T risultato = DeserializeObject<T>(response.Content);
            if (!string.IsNullOrEmpty(risultato.error))
                throw new WebException("WebTec " + nomeRichiesta + ": " + risultato.error);
            return risultato;
        }

        /// <summary>
        /// Received invoices with an id above ultimoId, received up to the day aData.
        /// </summary>
        public WebTecFAEPassivaSearchResult RicercaFatturePassive(string utente, string password, int ultimoId, DateTime aData)
        {
            return Chiama<WebTecFAEPassivaSearchResult>("FAEPassivaSearch", utente, password, new { IdFatturaDa = ultimoId + 1, DataRicezioneA = aData.Date });
        }

        /// <summary>
        /// The XML of one invoice, decoded from Base64; a signed file gives back the XML it holds.
        /// tipoXml asks for another kind of file of the invoice; null asks for the invoice itself.
        /// </summary>
        public string OttieniXmlFattura(string utente, string password, int idFattura, string tipoXml = null)
        {
            var risultato = Chiama<WebTecFAEGetXmlbyIdResult>("FAEGetXmlbyId", utente, password, new { IdFattura = idFattura, TipoXML = tipoXml }).result;
            if (!string.IsNullOrEmpty(risultato.Error))
                throw new WebException("WebTec FAEGetXmlbyId: " + risultato.Error);
            byte[] file = Convert.FromBase64String(risultato.FileBase64);
            // A signed envelope is DER, which begins with a SEQUENCE tag.
            return file.Length > 0 && file[0] == 0x30 ? FEUtility.ContenutoFirmato(file) : FEUtility.TestoXml(file);
        }

        /// <summary>
        /// The state of an invoice with its notifications; Esiste is false when the service does
        /// not know the id.
        /// </summary>
        public StatoFattura OttieniStatoFattura(string utente, string password, int idFattura)
        {
            var r = Chiama<WebTecFAEGetStatusbyIdResult>("FAEGetStatusbyId", utente, password, new { IdFattura = idFattura }).result;
            return new StatoFattura
            {
                Esiste = r.idfattura.HasValue,
                IdFattura = r.idfattura ?? idFattura,
                IdSdi = long.TryParse(r.Id_SDI, out long idSdi) ? idSdi : 0,
                DenominazioneCreditore = r.DenominazioneCreditore,
                CodiceFiscaleCreditore = r.CodiceFiscaleCreditore,
                CodiceUfficio = r.CodiceUfficio,
                Stato = (Stato)r.CodiceStatoFattura,
                DescrizioneStato = r.StatoEstesoFattura ?? r.StatoFattura,
                StatoConservazione = (StatoConservazione)(r.CdanCodiceStatoFattura ?? 0),
                SiglaStatoConservazione = r.CdanStatoFattura,
                Notifiche = (r.seq_NOTIFICA ?? new WebTecFAEGetStatusbyIdResult.DatiNotifica[0]).Select(n => new EstremiNotifica
                {
                    TipoNotifica = n.TipoNotifica,
                    DataInvio = n.DataInvio,
                    OraInvio = n.OraInvio,
                    DataRicezione = n.DataRicezione,
                    OraRicezione = n.OraRicezione
                }).ToArray()
            };
        }
    }
}
