/*
 * Wraps the FatturaPerTutti REST service: each call builds a RestSharp POST whose path carries the
 * escaped user and password, sends a JSON body, and maps the reply or failure into an
 * FxTuttiSearchResult. API_listadocumenti is the shared search step; RicercaPrimaFattura,
 * RicercaImportaPassive and InterrogaStato each shape a DocumentiRequest for it and turn its reply
 * into local types. InviaFile uploads one XML file the same way, and the service's status strings
 * are mapped onto the local Stato enum. HostUrl must be set, through the constructor or the
 * property, before any call, since every request URL is built from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RestSharp;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO;
using System.Windows;
using Welsavio.FatturaElettronica.Database;
using Newtonsoft.Json;
using System.Net;
using static Newtonsoft.Json.JsonConvert;

namespace Welsavio.FatturaElettronica.FatturaPerTutti
{
    class FatturaPerTuttiServiceProxy
    {
        public FatturaPerTuttiServiceProxy() { }

        public FatturaPerTuttiServiceProxy(string hostUrl) => this.HostUrl = hostUrl;

        internal string HostUrl { get; set; }


        /// <summary>
        /// Rebuilt from HostUrl on each read, so HostUrl is a bare host without scheme; a null
        /// HostUrl yields just the scheme prefix.
        /// </summary>
        private string UrlServizio => "https://" + this.HostUrl;

        #region datatype
        /// <summary>
        /// Serialized by Newtonsoft with the property names as written, so these lowercase names
        /// are the JSON keys sent; unset ints go out as 0, strings as null and fileXml as false.
        /// </summary>
        public class DocumentiRequest
        {
            public string ciclo { get; set; }
            public int totaleDocumenti { get; set; }
            public int ordineDocumenti { get; set; }
            /// <summary>
            /// Lowest progressive id to return; RicercaImportaPassive sets it one past the last
            /// imported id.
            /// </summary>
            public int progressivoDal { get; set; }
            public int esercizio { get; set; }
            public bool fileXml { get; set; }
            public string numero { get; set; }
            public string serie { get; set; }

        }

        /// <summary>
        /// Upload body, where fileXml holds the whole file as a base64 data URI built in InviaFile.
        /// </summary>
        public class uploadRequest
        {
            public string fileName { get; set; }
            public string fileXml { get; set; }

        }

        public class NotificaSdi
        {
            public string Note { get; set; }
            public string Codice { get; set; }
            public string Descrizione { get; set; }
            public string Suggerimento { get; set; }
        }

        /// <summary>
        /// One entry of the service's document list, filled by JSON deserialization;
        /// RicercaPrimaFattura parses Data and DataDocumento as yyyy-MM-dd text and Numero as a
        /// slash-separated id, while InterrogaStato reads Stato.
        /// </summary>
        public class Documento
        {
            public string Tipo { get; set; }
            public string TipoDocumento { get; set; }
            public string Data { get; set; }
            public string Numero { get; set; }
            public string DataDocumento { get; set; }
            public string NumeroDocumento { get; set; }
            public string PartitaIva { get; set; }
            public string Soggetto { get; set; }
            public decimal Importo { get; set; }
            public decimal Imponibile { get; set; }
            public decimal TotaleIva { get; set; }
            public string Stato { get; set; }
            public string DataStato { get; set; }
            public string IdentificativoSdi { get; set; }
            public string Note { get; set; }
            public string Descrizione { get; set; }
            public NotificaSdi Notifica { get; set; }
            public string StatoDocumento { get; set; }
            public string StatoFxt { get; set; }
            public string Code { get; set; }
            public string DataCreazione { get; set; }
            public string nomeFileXml { get; set; }
            public string fileXml { get; set; }

        }

        /// <summary>
        /// Common reply shape for both search and upload; failure results built locally leave
        /// Documento null and TotaleDocumenti 0.
        /// </summary>
        public class FxTuttiSearchResult
        {
            /// <summary>
            /// 0 means success to the callers here; locally built failures put an exception HResult
            /// or the HTTP status code in it.
            /// </summary>
            public int ErrorCode { get; set; }
            public string ErrorMessage { get; set; }
            public int TotaleDocumenti { get; set; }
            public decimal DimensioneFiles { get; set; }
            public List<Documento> Documento { get; set; }
            public string DataCreazione { get; set; }
        }
        #endregion

        #region API FATTURAPERTUTTI
        /// <summary>
        /// HTTP and transport failures come back as an FxTuttiSearchResult carrying ErrorCode and
        /// ErrorMessage rather than as exceptions, so callers must check ErrorCode.
        /// </summary>
        internal FxTuttiSearchResult API_listadocumenti(CredenzialiServizio Credenziali, DocumentiRequest requestPayload)
        {
            FxTuttiSearchResult resultRequest;
            var client = new RestClient(UrlServizio);
            // Credentials travel as path segments; EscapeDataString keeps slashes and other
            // reserved characters in them from splitting the path, and a null user or password
            // becomes an empty segment.
            var request = new RestRequest($"/listadocumenti/{Uri.EscapeDataString(Credenziali.Utente ?? "")}/{Uri.EscapeDataString(Credenziali.Password ?? "")}", Method.POST);
            var payload = SerializeObject(requestPayload);
            // The JSON text is sent as the raw request body with content type text/plain.
            request.AddParameter("text/plain", payload, ParameterType.RequestBody);

            // SecurityProtocol is process-wide, so this forces TLS 1.2 for every later
            // ServicePointManager connection too; it must run before Execute to apply to this
            // request.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Handle successful responses
            var response = client.Execute(request);
            // Only a 200 reply is parsed. Any other status or transport failure becomes a local
            // result whose ErrorCode is the exception HResult when there is one, otherwise the
            // status code; for example, a 500 with no exception gives ErrorCode 500 and the status
            // text. One specific HResult gets a retry-later message instead.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                resultRequest = DeserializeObject<FxTuttiSearchResult>(response.Content);
            else
            // Handle error
            if (response.ErrorException?.HResult == -2146233079)
                resultRequest = new FxTuttiSearchResult { ErrorCode = response.ErrorException.HResult, ErrorMessage = "Il server potrebbe essere momentaneamente non raggiungibile, riprovare più tardi." };
            else
                resultRequest = new FxTuttiSearchResult { ErrorCode = response.ErrorException?.HResult ?? (int)response.StatusCode, ErrorMessage = response.StatusDescription };

            return resultRequest;
        }

        /// <summary>
        /// Asks for a single document of the given cycle and turns it into an EstremiFattura;
        /// returns null when no documents come back, which includes every error result, since those
        /// carry no list.
        /// </summary>
        internal EstremiFattura RicercaPrimaFattura(CredenzialiServizio Credenziali, string Ciclo)
        {
            //restituisce null se il risultato della ricerca non ha restituito prima fattre di importare
            EstremiFattura estrFattura = new EstremiFattura();
            DocumentiRequest requestSrc = new DocumentiRequest { ciclo = Ciclo, totaleDocumenti = 1 };
            requestSrc.ordineDocumenti = 0;
            FxTuttiSearchResult respSrc = API_listadocumenti(Credenziali, requestSrc);
            if (respSrc == null || respSrc.Documento == null || respSrc.Documento.Count == 0)
                return null;
            // ParseExact throws FormatException unless the text is exactly in yyyy-MM-dd form; the
            // same holds for DataDocumento below.
            estrFattura.DataRicezione = DateTime.ParseExact(respSrc.Documento[0].Data, "yyyy-MM-dd", null).Date;
            // Numero is split on '/' and only its leading part is kept as the numeric id, e.g.
            // "125/A" gives IdFattura 125; a non-numeric leading part makes Convert.ToInt32 throw.
            string[] idAzDoc = respSrc.Documento[0].Numero.Split('/');
            estrFattura.IdFattura = Convert.ToInt32(idAzDoc[0]);
            estrFattura.NFattura = respSrc.Documento[0].NumeroDocumento;
            estrFattura.DataFattura = DateTime.ParseExact(respSrc.Documento[0].DataDocumento, "yyyy-MM-dd", null).Date;

            return estrFattura;
        }



        /// <summary>
        /// Fetches passive-cycle documents after ultimaFattura's id, up to limite and with their
        /// XML, then hands the whole reply to the database import. Returns the reported document
        /// count, or -1 on a null reply or a service error.
        /// </summary>
        internal int RicercaImportaPassive(CredenzialiServizio Credenziali, int limite, int esercizio, ref EstremiFattura ultimaFattura)
        {
            // ref lets the caller keep the updated last id; a null is replaced, so the search
            // starts from progressive 1.
            if (ultimaFattura == null)
                ultimaFattura = new EstremiFattura();

            // progressivoDal is one past the last imported id, e.g. IdFattura 40 requests
            // documents from 41 on.
            DocumentiRequest requestSrc = new DocumentiRequest
            {
                ciclo = "A",
                esercizio = esercizio,
                totaleDocumenti = limite,
                ordineDocumenti = 0,
                fileXml = true,
                progressivoDal = ultimaFattura.IdFattura + 1
            };
            FxTuttiSearchResult respSrc = API_listadocumenti(Credenziali, requestSrc);
            if (respSrc == null)
                return -1;

            if (respSrc.ErrorCode == 0)
            {
                RisultatoRicerca risRic = new RisultatoRicerca { NumeroRisultati = respSrc.TotaleDocumenti, TotaleRisultati = respSrc.TotaleDocumenti };
                // The count comes from TotaleDocumenti, not from the list length; on zero nothing
                // is imported and ultimaFattura is left unchanged, otherwise the value returned by
                // the import becomes the new IdFattura, so the next call starts after it.
                if (risRic.NumeroRisultati>0)
                    ultimaFattura.IdFattura = GestioneDatabase.ImportaPassiveDaFatturePerTutti(respSrc, Credenziali);
                return risRic.NumeroRisultati;

            }
            else
            {
                // Shows the service's error to the user in a modal box, then returns -1 just like
                // a null reply.
                MessageBox.Show(respSrc.ErrorMessage ?? "", "Chiamata al servizio non riuscita", MessageBoxButton.OK, MessageBoxImage.Hand);
                return -1;
            }
        }

        internal RisultatoRicerca RicercaFatture(CredenzialiServizio Credenziali, int esercizio, string Ciclo, DateTime? daDataInvio = null, DateTime? aDataInvio = null, string cfPivaCliente = null, string nomeCliente = null, string cfPivaFornitore = null, string nomeFornitore = null, DateTime? daDataFattura = null, DateTime? aDataFattura = null, DateTime? dataFattura = null, string nFattura = null, Stato? statoSDI = null)
        {
            List<EstremiFattura> elencoRisultati = new List<EstremiFattura>();



            RisultatoRicerca risultato = new RisultatoRicerca
            {
                NumeroRisultati = 0,
                TotaleRisultati = 0,
                ElencoRisultati = elencoRisultati.ToArray()
            };


            return risultato;
        }

        /// <summary>
        /// Uploads one local XML file with a fixed 0 segment after the credentials; the reply or
        /// failure is mapped as in API_listadocumenti, except that the retry-later text is appended
        /// after the status description.
        /// </summary>
        internal FxTuttiSearchResult InviaFile(CredenzialiServizio Credenziali, string percorsoFileXml)
        {
            var client = new RestClient(UrlServizio);
            var request = new RestRequest($"/upload/{Uri.EscapeDataString(Credenziali.Utente ?? "")}/{Uri.EscapeDataString(Credenziali.Password ?? "")}/0", Method.POST);

            // The whole file is read into memory and sent as a base64 data URI together with the
            // file name stripped of directories; File.ReadAllBytes throws if the path cannot be
            // read, before any request is made.
            uploadRequest payload = new uploadRequest
            {
                fileName = Path.GetFileName(percorsoFileXml),
                fileXml = "data:text/xml;base64," + Convert.ToBase64String(File.ReadAllBytes(percorsoFileXml))
            };

            request.AddParameter("text/plain", SerializeObject(payload), ParameterType.RequestBody);

            // Same process-wide TLS 1.2 switch as in API_listadocumenti, again set before Execute.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Handle successful responses
            var response = client.Execute(request);
            if (response.StatusCode == HttpStatusCode.OK)
                return DeserializeObject<FxTuttiSearchResult>(response.Content);
            else
            // Handle error
            if (response.ErrorException?.HResult == -2146233079)
                return new FxTuttiSearchResult { ErrorCode = response.ErrorException.HResult, ErrorMessage = response.StatusDescription + System.Environment.NewLine + "Il server potrebbe essere momentaneamente non raggiungibile, riprovare più tardi." };
            else
                return new FxTuttiSearchResult { ErrorCode = response.ErrorException?.HResult ?? (int)response.StatusCode, ErrorMessage = response.StatusDescription };
        }


        #endregion

        /// <summary>
        /// Maps the service's status text onto Stato; matching is exact and case-sensitive, and any
        /// other string, null included, falls through to DaInviare.
        /// </summary>
        internal Stato DecodificaStato(string StatoFxT)
        {
            Stato statoSDIdaDB = Stato.DaInviare;
            switch (StatoFxT)
            {
                case "Convalidato":
                case "Bozza":
                case "Aperto":
                    statoSDIdaDB = Stato.DaInviare; break;
                case "In consegna":
                case "Inviato":
                    statoSDIdaDB = Stato.InviataASDI; break;
                case "Consegnato":
                    statoSDIdaDB = Stato.ConsegnataADestinatario; break;
                case "Errato":
                case "Scartato":
                case "Annullato":
                    statoSDIdaDB = Stato.Scartata; break;
                case "Accettato":
                    statoSDIdaDB = Stato.AccettataDaDestinatario; break;
                case "Rifiutato":
                    statoSDIdaDB = Stato.RifiutataDaDestinatario; break;

            }
            return statoSDIdaDB;
        }

        /// <summary>
        /// Looks up one sales-cycle document by number and series and reports whether it exists and
        /// its mapped Stato; a null reply, a service error or an empty list all give Esiste false.
        /// </summary>
        internal StatoFattura InterrogaStato(CredenzialiServizio Credenziali, string NumeroDoc, int Esercizio, string Suffisso)
        {
            // numero is NumeroDoc with the suffix appended and serie is the suffix alone, e.g.
            // "15" and "/A" send numero "15/A"; a null suffix sends just NumeroDoc and a null
            // serie.
            DocumentiRequest requestSrc = new DocumentiRequest
            {
                ciclo = "V",
                numero = NumeroDoc + Suffisso,
                esercizio = Esercizio,
                serie = Suffisso
            };
            FxTuttiSearchResult respSrc = API_listadocumenti(Credenziali, requestSrc);
            if (respSrc == null)
                return new StatoFattura { Esiste = false };
            if (respSrc.ErrorCode == 0 && respSrc.Documento != null && respSrc.Documento.Count > 0)
            {
                Stato stato = Stato.DaInviare;
                // Only the first document's Stato is read, using the same mapping as
                // DecodificaStato, so unknown texts also yield DaInviare.
                switch (respSrc.Documento[0].Stato)
                {
                    case "Convalidato":
                    case "Bozza":
                    case "Aperto":
                        stato = Stato.DaInviare; break;
                    case "In consegna":
                    case "Inviato":
                        stato = Stato.InviataASDI; break;
                    case "Consegnato":
                        stato = Stato.ConsegnataADestinatario; break;
                    case "Errato":
                    case "Scartato":
                    case "Annullato":
                        stato = Stato.Scartata; break;
                    case "Accettato":
                        stato = Stato.AccettataDaDestinatario; break;
                    case "Rifiutato":
                        stato = Stato.RifiutataDaDestinatario; break;

                }
                return new StatoFattura { Esiste = true, Stato = stato };
            }
            else
                return new StatoFattura { Esiste = false };
        }
    }
}
