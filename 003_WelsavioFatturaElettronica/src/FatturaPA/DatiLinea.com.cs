/*
 * Holds one invoice line as a COM-creatable data object. ClassInterfaceType.None exposes it to COM
 * only through IDatiLinea, and the fixed Guid and ProgId let clients create it by name. None of
 * the auto-properties check their values.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true)]
    [Guid("FB0E7775-28F2-4489-9599-32CF7DA8285F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.DatiLinea")]
    public class DatiLinea:IDatiLinea
    {
        public string NumeroLinea { get; set; }
        public string TipoCessionePrestazione { get; set; }
        /// <summary>
        /// Null until set. The CodiceArticoloTipo and CodiceArticoloValore pair below is kept apart
        /// from this array, and nothing keeps the two in step.
        /// </summary>
        public DatiCodiceArticolo[] CodiciArticolo { get; set; }
        public string CodiceArticoloTipo { get; set; }
        public string CodiceArticoloValore { get; set; }
        public string Descrizione { get; set; }
        public double Quantita { get; set; }
        public string UnitaMisura { get; set; }
        public string DataInizioPeriodo { get; set; }
        public string DataFinePeriodo { get; set; }
        public double PrezzoUnitario { get; set; }
        public DatiScontoMaggiorazione[] ScontiMaggiorazioni { get; set; }
        /// <summary>
        /// Stored as given; it is never worked out from Quantita and PrezzoUnitario.
        /// </summary>
        public double PrezzoTotale { get; set; }
        public double AliquotaIVA { get; set; }
        public string Ritenuta { get; set; }
        public string Natura { get; set; }
        public string RiferimentoAmministrazione { get; set; }
        public DatiAltriDatiGestionali[] AltriDatiGestionali { get; set; }
    }
}
