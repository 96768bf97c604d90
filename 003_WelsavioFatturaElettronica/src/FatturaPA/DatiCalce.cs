/*
 * Holds a rate, nature, taxable amount, tax, payability, legal reference and rounding as plain
 * properties. It is exposed to COM only through IDatiCalce, because ClassInterfaceType.None
 * generates no class interface.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [Guid("931A8B04-0473-4E67-8B09-DF250E6CB013"), ComVisible(true), ClassInterface(ClassInterfaceType.None), ProgId("DinFE.FEUtility")]
    public class DatiCalce : IDatiCalce
    {
        public double AliquotaIva { get; set; }
        public string Natura { get; set; }
        public double ImponibileImporto { get; set; }
        public double Imposta { get; set; }
        public string EsigibilitaIVA { get; set; }
        public string RiferimentoNormativo { get; set; }
        public double Arrotondamento { get; set; }



    }
}
