/*
 * A COM-creatable record exposed through IDatiScontoMaggiorazione and used as an element of
 * DatiLinea.ScontiMaggiorazioni.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true)]
    [Guid("4D614209-0DF7-4213-99CF-951F1729D6B8")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.DatiScontoMaggiorazione")]
    public class DatiScontoMaggiorazione:IDatiScontoMaggiorazione
    {
        public string Tipo { get; set; }
        /// <summary>
        /// Percentuale and Importo are both stored as set, and neither is worked out from the
        /// other.
        /// </summary>
        public double Percentuale { get; set; }
        public double Importo { get; set; }
    }
}
