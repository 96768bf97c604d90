/*
 * Exposes the buyer's identity and address to COM clients through a dual interface, so scripts can
 * bind by name or through the vtable. Every member is a string, including CAP and NumeroCivico, so
 * leading zeros and non-numeric values pass through unchanged.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("471D1995-CE46-4FB4-934B-E0E1ABA8890B"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IDatiCliente
    {
        string CAP { get; set; }

        string CodEORI { get; set; }

        string CodiceFiscale { get; set; }

        string CodNazione { get; set; }

        string Cognome { get; set; }

        string Comune { get; set; }

        string Denominazione { get; set; }

        string Indirizzo { get; set; }

        string Nome { get; set; }

        string NumeroCivico { get; set; }

        string PartitaIVA { get; set; }

        string Provincia { get; set; }

        string Titolo { get; set; }
    }
}
