/*
 * Describes one document line as a dual COM interface: numbering, description, quantity and
 * prices, and VAT. It also holds arrays of article codes, discounts or surcharges, and extra data
 * entries.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("B7D8F2B9-8620-4815-9E2D-0878F09D8E14"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IDatiLinea
    {
        /// <summary>
        /// NumeroLinea is a string, not an int, so sorting by it is textual: "10" comes before "2".
        /// </summary>
        string NumeroLinea { get; set; }

        string TipoCessionePrestazione { get; set; }

        DatiCodiceArticolo[] CodiciArticolo { get; set; }

        /// <summary>
        /// Besides the CodiciArticolo array, a single code can be given through this type string
        /// and CodiceArticoloValore.
        /// </summary>
        string CodiceArticoloTipo { get; set; }

        string CodiceArticoloValore { get; set; }

        string Descrizione { get; set; }

        double Quantita { get; set; }

        string UnitaMisura { get; set; }

        string DataInizioPeriodo { get; set; }

        string DataFinePeriodo { get; set; }

        double PrezzoUnitario { get; set; }

        DatiScontoMaggiorazione[] ScontiMaggiorazioni { get; set; }

        double PrezzoTotale { get; set; }

        double AliquotaIVA { get; set; }

        string Ritenuta { get; set; }

        string Natura { get; set; }

        string RiferimentoAmministrazione { get; set; }

        DatiAltriDatiGestionali[] AltriDatiGestionali { get; set; }
    }
}
