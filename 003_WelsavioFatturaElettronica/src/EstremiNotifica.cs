/*
 * Holds the details of one notification as plain strings for COM clients: a type code plus send
 * and receive dates and times, with DescrizioneTipo turning the type code into an Italian
 * description. No parsing or validation of the date and time strings happens here.
 */
namespace Welsavio.FatturaElettronica
{
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("5E7DA673-0156-4A67-A6A0-27A50776F24F")]
    public class EstremiNotifica : IEstremiNotifica
    {
        public string TipoNotifica { get; set; }

        public string DataInvio { get; set; }

        public string OraInvio { get; set; }

        public string DataRicezione { get; set; }

        public string OraRicezione { get; set; }

        /// <summary>
        /// Computed on every read from TipoNotifica and never stored.
        /// </summary>
        public string DescrizioneTipo
        {
            get
            {
                // A null or empty code gives an empty string rather than throwing on ToUpper.
                if (string.IsNullOrEmpty(TipoNotifica))
                    return string.Empty;
                // Upper-casing makes the match case-insensitive, so "rc" and "RC" both give
                // "Ricevuta di consegna"; a code not in the list falls through to an empty string.
                switch (TipoNotifica.ToUpper())
                {
                    case "IF":
                        return "Notifica virtuale contenente le informazioni sull'invio di una fattura attiva";
                    case "RC":
                        return "Ricevuta di consegna";
                    case "NS":
                        return "Notifica di scarto";
                    case "MC":
                        return "Notifica di mancata consegna";
                    case "NE":
                        return "Notifica esito cedente/prestatore";
                    case "MT":
                        return "Notifica metadati";
                    case "EC":
                        return "Notifica di esito cessionario/committente";
                    case "SE":
                        return "Notifica di scarto esito cessionario";
                    case "DT":
                        return "Notifica di decorrenza termini";
                    case "AT":
                        return "Attestazione avvenuta trasmissione della fattura con impossibilità di recapito";
                }

                return string.Empty;
            }
        }
    }
}
