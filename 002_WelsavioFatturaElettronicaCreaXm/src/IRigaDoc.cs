/*
 * Declares the COM dual interface for one document line: identifiers, article and description,
 * quantity and amounts, six discounts, VAT data, lot, order and DDT references, CONAI values and
 * two nested ClassiGeneriche lists. RigheDoc holds these lines, and the XML helpers look them up
 * by NRiga.
 */
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.
    
    [ComVisible(true)]
    [Guid("06ef67af-2db0-4b73-aa69-e421f62947c4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRigaDoc
    {
        int IdDoc { get; set; }
        string IdDocEnt { get; set; }
        int IdSottoDoc { get; set; }
        string IdSottoDocEnt { get; set; }
        int IdSottoOrd { get; set; }
        /// <summary>
        /// InserisciDatiAggiuntivi matches numbers from RifNRiga against NRiga and writes the
        /// matching line's NRigaR as RiferimentoNumeroLinea. When two lines share an NRiga, only
        /// the first in RigheDoc is used.
        /// </summary>
        int NRiga { get; set; }
        int NRigaR { get; set; }
        string CausRiga { get; set; }
        string Codart { get; set; }
        string Descrizione { get; set; }
        double Quantità { get; set; }
        string Um { get; set; }
        System.DateTime DataInizioServizio { get; set; }
        System.DateTime DataFineServizio { get; set; }
        double Importo { get; set; }
        double Totriga { get; set; }
        double Sconto1 { get; set; }
        double Sconto2 { get; set; }
        double Sconto3 { get; set; }
        double Sconto4 { get; set; }
        double Sconto5 { get; set; }
        double Sconto6 { get; set; }
        string Codiva { get; set; }
        string DesIva { get; set; }
        double Aliquota { get; set; }
        string NaturaPA { get; set; }
        bool Agricola { get; set; }
        double Imp_RAEE { get; set; }
        bool SoggettoRi { get; set; }
        bool SoggettoEnasarco { get; set; }
        string CodiceLotto { get; set; }
        System.DateTime ScadenzaLotto { get; set; }
        string Libero1 { get; set; }
        int NRigaOrdine { get; set; }
        string VsOrdineNumero { get; set; }
        System.DateTime VsOrdineData { get; set; }
        string VsRiferimenti { get; set; }
        string IdDDT { get; set; }
        string NDdt { get; set; }
        System.DateTime DataDDT { get; set; }
        string TipoDDT { get; set; }
        string FEL_RiferimentiAmministrazione { get; set; }
        string Conai_UM { get; set; }
        double Conai_Totale { get; set; }
        double Conai_PesoTonSoggetto { get; set; }
        double Conai_ImportoTon { get; set; }
        string Conai_Descrizione { get; set; }
        /// <summary>
        /// Each line carries its own generic lists, separate from the ClassiGeneriche properties on
        /// the header.
        /// </summary>
        ClassiGeneriche CodiciArticolo { get; set; }
        ClassiGeneriche FEL_AltriDatiGestionali { get; set; }
    }
}
