/*
 * Describes one payment entry as a dual COM interface: terms, method, due dates, amount, receiving
 * person and bank details. Codes such as ModalitaPagamento are strings, separate from the
 * ModalitaPagamentoType enum, and each has its own description string alongside it.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("D0350A10-9D66-45ED-B5CC-33815E36948B"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiPagamento
    {
        string CondizioniPagamento { get; set; }

        string CondizioniPagamentoDescrizione { get; set; }

        string Beneficiario { get; set; }

        string ModalitaPagamento { get; set; }

        string ModalitaPagamentoDescrizione { get; set; }

        /// <summary>
        /// All payment dates and GiorniTerminiPagamento are strings, so the caller picks their
        /// format and nothing is parsed at this level.
        /// </summary>
        string DataRiferimentoTerminiPagamento { get; set; }

        string GiorniTerminiPagamento { get; set; }

        string DataScadenzaPagamento { get; set; }

        double ImportoPagamento { get; set; }

        string CodUfficioPostale { get; set; }

        string CognomeQuietanzante { get; set; }

        string NomeQuietanzante { get; set; }

        string CFQuietanzante { get; set; }

        string TitoloQuietanzante { get; set; }

        string IstitutoFinanziario { get; set; }

        string IBAN { get; set; }

        string ABI { get; set; }

        string CAB { get; set; }

        string BIC { get; set; }

        /// <summary>
        /// The early-payment discount and the late-payment penalty are doubles, each paired with a
        /// string date: DataLimitePagamentoAnticipato and DataDecorrenzaPenale.
        /// </summary>
        double ScontoPagamentoAnticipato { get; set; }

        string DataLimitePagamentoAnticipato { get; set; }

        double PenalitaPagamentiRitardati { get; set; }

        string DataDecorrenzaPenale { get; set; }

        string CodicePagamento { get; set; }
    }
}
