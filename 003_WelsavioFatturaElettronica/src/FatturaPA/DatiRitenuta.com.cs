/*
 * Holds one DatiRitenuta record as a COM object, exposed only through IDatiRitenuta.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true)]
    [Guid("7CC9D204-5BBE-4041-A932-7F9C27298996")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.DatiRitenuta")]
    public class DatiRitenuta:IDatiRitenuta
    {
        public string TipoRitenuta { get; set; }
        /// <summary>
        /// Kept apart from AliquotaRitenuta, and nothing computes one from the other.
        /// </summary>
        public double ImportoRitenuta { get; set; }
        public double AliquotaRitenuta { get; set; }
        public string CausalePagamento { get; set; }
    }
}
