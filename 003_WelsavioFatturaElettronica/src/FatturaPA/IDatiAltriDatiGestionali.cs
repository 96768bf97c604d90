/*
 * Describes, as a dual COM interface, one extra data entry on an invoice line: a type, plus
 * optional text, number and date references, with the date kept as a string.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("CA742545-56A7-4A13-BBCF-53F8086A552E"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IDatiAltriDatiGestionali
    {
        string TipoDato { get; set; }

        string RiferimentoTesto { get; set; }

        double RiferimentoNumero { get; set; }

        string RiferimentoData { get; set; }
    }
}
