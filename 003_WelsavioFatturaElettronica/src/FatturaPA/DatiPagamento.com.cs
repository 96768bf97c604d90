/*
 * Carries one payment entry as a COM-creatable object, reached through IDatiPagamento and created
 * by its ProgId or fixed Guid. Every member is an unchecked auto-property, so strings start as
 * null and amounts as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true)]
    [Guid("22BFA3F8-56F7-481D-A685-1DE52C399B41")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.DatiPagamento")]
    public class DatiPagamento:IDatiPagamento
    {
        public string CondizioniPagamento { get; set; }
        public string CondizioniPagamentoDescrizione { get; set; }
        public string Beneficiario { get; set; }
        public string ModalitaPagamento { get; set; }
        public string ModalitaPagamentoDescrizione { get; set; }
        /// <summary>
        /// Dates are plain strings and are never parsed, so their format is whatever the caller
        /// supplies.
        /// </summary>
        public string DataRiferimentoTerminiPagamento { get; set; }
        /// <summary>
        /// Held as text, and no due date is worked out from it into DataScadenzaPagamento.
        /// </summary>
        public string GiorniTerminiPagamento { get; set; }
        public string DataScadenzaPagamento { get; set; }
        public double ImportoPagamento { get; set; }
        public string CodUfficioPostale { get; set; }
        public string CognomeQuietanzante { get; set; }
        public string NomeQuietanzante { get; set; }
        public string CFQuietanzante { get; set; }
        public string TitoloQuietanzante { get; set; }
        public string IstitutoFinanziario { get; set; }
        /// <summary>
        /// IBAN, ABI, CAB and BIC are stored as given, with no check on their format or on whether
        /// they agree.
        /// </summary>
        public string IBAN { get; set; }
        public string ABI { get; set; }
        public string CAB { get; set; }
        public string BIC { get; set; }
        public double ScontoPagamentoAnticipato { get; set; }
        public string DataLimitePagamentoAnticipato { get; set; }
        public double PenalitaPagamentiRitardati { get; set; }
        public string DataDecorrenzaPenale { get; set; }
        public string CodicePagamento { get; set; }
    }
}
