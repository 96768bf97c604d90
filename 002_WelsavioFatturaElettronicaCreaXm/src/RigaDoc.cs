/*
 * A document body line held as plain properties with no behaviour, collected in RigheDoc.
 * ControlloDatiFattura checks only Aliquota, NaturaPA and Totriga from it. All other values pass
 * unchecked into the XML and JSON export along with the whole document.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("69a583b2-376c-419c-989d-48cb8aab2894")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.RigaDoc")]
    [ComVisible(true)]

    public class RigaDoc : IRigaDoc
    {
        #region Properties
        public int IdDoc { get; set; }
        public string IdDocEnt { get; set; }
        public int IdSottoDoc { get; set; }
        public string IdSottoDocEnt { get; set; }
        public int IdSottoOrd { get; set; }
        public int NRiga { get; set; }
        public int NRigaR { get; set; }
        public string CausRiga { get; set; }
        public string Codart { get; set; }
        public string Descrizione { get; set; }
        /// <summary>
        /// Accented property names such as Quantità are kept as-is as keys in the JSON produced by
        /// CreaJson.
        /// </summary>
        public double Quantità { get; set; }
        public string Um { get; set; }
        /// <summary>
        /// Dates left unset hold DateTime.MinValue, not null.
        /// </summary>
        public DateTime DataInizioServizio { get; set; }
        public DateTime DataFineServizio { get; set; }
        public double Importo { get; set; }
        /// <summary>
        /// A line whose Totriga is exactly 0 is ignored by the missing-nature check. Zero-amount
        /// lines may therefore have Aliquota 0 and no NaturaPA.
        /// </summary>
        public double Totriga { get; set; }
        public double Sconto1 { get; set; }
        public double Sconto2 { get; set; }
        public double Sconto3 { get; set; }
        public double Sconto4 { get; set; }
        public double Sconto5 { get; set; }
        public double Sconto6 { get; set; }
        public string Codiva { get; set; }
        public string DesIva { get; set; }
        /// <summary>
        /// Aliquota 0 makes NaturaPA mandatory when Totriga is non-zero. For example, Aliquota 0
        /// with Totriga 50 and an empty NaturaPA produces the nature message.
        /// </summary>
        public double Aliquota { get; set; }
        public string NaturaPA { get; set; }
        public bool Agricola { get; set; }
        public double Imp_RAEE { get; set; }
        public bool SoggettoRi { get; set; }
        public bool SoggettoEnasarco { get; set; }

        public string CodiceLotto { get; set; }
        public DateTime ScadenzaLotto { get; set; }
        public string Libero1 { get; set; }
        public int NRigaOrdine { get; set; }
        public string VsOrdineNumero { get; set; }
        public DateTime VsOrdineData { get; set; }
        public string VsRiferimenti { get; set; }
        public string IdDDT { get; set; }
        public string NDdt { get; set; }
        public DateTime DataDDT { get; set; }
        public string TipoDDT { get; set; }
        public string FEL_RiferimentiAmministrazione { get; set; }

        public string Conai_UM { get; set; }
        public double Conai_Totale { get; set; }
        public double Conai_PesoTonSoggetto { get; set; }
        public double Conai_ImportoTon { get; set; }
        public string Conai_Descrizione { get; set; }
        /// <summary>
        /// Not created here; it stays null unless the caller assigns a list.
        /// </summary>
        public ClassiGeneriche CodiciArticolo { get; set; }

        public ClassiGeneriche FEL_AltriDatiGestionali { get; set; }

        #endregion
    }
}
