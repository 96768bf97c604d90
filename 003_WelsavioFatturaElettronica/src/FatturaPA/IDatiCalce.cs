/*
 * Describes one VAT summary entry of a document as a dual COM interface. Rate, taxable amount, tax
 * and rounding are doubles, while chargeability, nature and legal reference stay plain strings.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("6376BBF3-B719-4233-9C62-2E8EDFAF7F2D"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiCalce
    {
        double AliquotaIva { get; set; }

        string EsigibilitaIVA { get; set; }

        double ImponibileImporto { get; set; }

        double Imposta { get; set; }

        string Natura { get; set; }

        string RiferimentoNormativo { get; set; }

        double Arrotondamento { get; set; }
    }
}
