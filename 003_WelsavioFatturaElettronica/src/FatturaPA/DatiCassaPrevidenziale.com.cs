/*
 * Flat, COM-creatable copy of one pension-fund contribution of an invoice; COM clients see only
 * IDatiCassaPrevidenziale.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true)]
    [Guid("6BE78C5F-1760-4A9F-9D24-06E827B185A5")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.DatiCassaPrevidenziale")]
    public class DatiCassaPrevidenziale : IDatiCassaPrevidenziale
    {
        public string TipoCassa { get; set; }
        /// <summary>
        /// Amounts here are double, where DatiCassaPrevidenzialeType holds decimal.
        /// </summary>
        public double AlCassa { get; set; }
        public double ImportoContributoCassa { get; set; }
        public double ImponibileCassa { get; set; }
        public double AliquotaIVA { get; set; }
        /// <summary>
        /// Ritenuta and Natura are plain strings, where the XML type uses enums with Specified
        /// flags.
        /// </summary>
        public string Ritenuta { get; set; }
        public string Natura { get; set; }
        public string RiferimentoAmministrazione { get; set; }
    }
}
