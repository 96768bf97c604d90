/*
 * Describes the supplier's identity and contacts as a dual COM interface. It repeats every
 * IDatiCliente member and adds Email, Fax and Telefono, yet shares no base interface with it. Code
 * that handles both parties must therefore treat each one separately.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("ABFFE2A3-7C7C-42C9-8B4F-2EDDD22447C9"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiFornitore
    {
        string CAP { get; set; }

        string CodEORI { get; set; }

        string CodiceFiscale { get; set; }

        string CodNazione { get; set; }

        string Cognome { get; set; }

        string Comune { get; set; }

        string Denominazione { get; set; }

        string Email { get; set; }

        string Fax { get; set; }

        string Indirizzo { get; set; }

        string Nome { get; set; }

        string NumeroCivico { get; set; }

        string PartitaIVA { get; set; }

        string Provincia { get; set; }

        string Telefono { get; set; }

        string Titolo { get; set; }
    }
}
