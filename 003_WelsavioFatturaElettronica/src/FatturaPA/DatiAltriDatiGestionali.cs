/*
 * Holds one block of extra management data: a type label plus text, numeric and date references.
 * It is exposed to COM under a fixed ProgId and GUID, and with no class interface, so COM clients
 * reach it only through IDatiAltriDatiGestionali.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true), ProgId("DinFE.DatiAltriDatiGestionali"), Guid("3BA45812-6B18-4325-887C-3003898480F8"), ClassInterface(ClassInterfaceType.None)]
    public class DatiAltriDatiGestionali : IDatiAltriDatiGestionali
    {
        public string TipoDato { get; set; }

        public string RiferimentoTesto { get; set; }

        public double RiferimentoNumero { get; set; }

        public string RiferimentoData { get; set; }


    }

}
