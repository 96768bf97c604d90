/*
 * Describes, as a dual COM interface, one pension-fund contribution on a document. Amounts and
 * rates are doubles. TipoCassa, Ritenuta and Natura are free strings, not the TipoCassaType or
 * NaturaType enums, so no enum check applies at this level.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("B9B79D1D-1A34-42D0-B6D9-E2450DAE26E8"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiCassaPrevidenziale
    {
        string TipoCassa { get; set; }

        double AlCassa { get; set; }

        double ImportoContributoCassa { get; set; }

        double ImponibileCassa { get; set; }

        double AliquotaIVA { get; set; }

        string Ritenuta { get; set; }

        string Natura { get; set; }

        string RiferimentoAmministrazione { get; set; }
    }
}
