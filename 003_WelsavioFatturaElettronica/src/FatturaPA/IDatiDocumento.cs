/*
 * Describes a whole document as a dual COM interface: header fields, supplier and customer, plus
 * arrays of summary, payment, withholding, pension-fund and line entries, each typed as the
 * concrete Dati class.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("3C036D91-D5D7-45AD-B454-5FA138A471F8"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IDatiDocumento
    {
        int IdFattura { get; set; }

        string IdSDI { get; set; }

        DatiCalce[] Calce { get; set; }

        DatiPagamento[] Pagamenti { get; set; }

        DatiRitenuta[] Ritenute { get; set; }

        DatiCassaPrevidenziale[] CassePrevidenziali { get; set; }

        DatiLinea[] Righe { get; set; }

        /// <summary>
        /// Data and DataRicezione are DateTime values, while the line and payment dates in the
        /// sibling interfaces are strings, so dates reach callers in two different forms.
        /// </summary>
        DateTime Data { get; set; }

        string Divisa { get; set; }

        DatiFornitore Fornitore { get; set; }

        double ImportoTotaleDocumento { get; set; }

        string Numero { get; set; }

        string TipoDocumento { get; set; }

        string TD { get; set; }

        double Arrotondamento { get; set; }

        DateTime DataRicezione { get; set; }

        DatiCliente Cliente { get; set; }
    }
}
