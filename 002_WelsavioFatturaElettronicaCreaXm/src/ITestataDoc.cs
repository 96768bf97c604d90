/*
 * Declares the COM dual interface for a whole invoice header and its operations. Its scalar fields
 * cover document identity, customer, expenses, payment, shipping and withholding. It also holds
 * nested data: company data, lines, payment schedules, additional-data entries, VAT rates and
 * several generic lists. Its four methods check company data, check invoice data, build the XML
 * text and create JSON given a file path. VerificaDatiDoc.Esito concatenates the two check results
 * and returns null when both are empty.
 */
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.
    
    [ComVisible(true)]
    [Guid("4A2B874A-4B3D-47D1-BB4D-52499465A700")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITestataDoc
    {
        int IdDoc { get; set; }
        string IdDocEnt { get; set; }
        string TipoDoc { get; set; }
        string RegistroIva { get; set; }
        int NDoc { get; set; }
        string Suffisso { get; set; }
        int Anno { get; set; }
        System.DateTime DataDoc { get; set; }
        string Divisa { get; set; }
        double Totdoc { get; set; }
        double ImportoPartita { get; set; }
        string CausVendita { get; set; }
        string Note { get; set; }
        string NoteIntento { get; set; }
        double libero3 { get; set; }
        string Rifaccorp { get; set; }
        double ScontoMaggiorazioneFE { get; set; }
        byte TipoAnag { get; set; }
        int IdAnag { get; set; }
        string CodUfficioPA { get; set; }
        string RagioneSociale { get; set; }
        string Rag2 { get; set; }
        string Indirizzo { get; set; }
        string NumCivico { get; set; }
        string CAP { get; set; }
        string Località { get; set; }
        string Provincia { get; set; }
        string ISONazione { get; set; }
        string PartitaIVA { get; set; }
        string CodiceFiscale { get; set; }
        string Cognome { get; set; }
        string Nome { get; set; }
        string TipoDocPA { get; set; }
        string CodPagPA { get; set; }
        /// <summary>
        /// Incasso, Trasporto and Bolli each have a TipoIva byte. Altro1 and Altro2 have none, but
        /// only those two carry a Descrizione.
        /// </summary>
        byte Sp_Incasso_TipoIva { get; set; }
        byte Sp_Trasporto_TipoIva { get; set; }
        byte Sp_Bolli_TipoIva { get; set; }
        string Sp_Incasso_Natura { get; set; }
        string Sp_Trasporto_Natura { get; set; }
        string Sp_Bolli_Natura { get; set; }
        string Sp_Altro1_Natura { get; set; }
        string Sp_Altro2_Natura { get; set; }
        double Sp_Incasso_Aliquota { get; set; }
        double Sp_Trasporto_Aliquota { get; set; }
        double Sp_Bolli_Aliquota { get; set; }
        double Sp_Altro1_Aliquota { get; set; }
        double Sp_Altro2_Aliquota { get; set; }
        /// <summary>
        /// Each of the five expense amounts has matching Natura, Aliquota and CodIva fields under
        /// the same prefix.
        /// </summary>
        double Sp_Incasso { get; set; }
        double Sp_Trasporto { get; set; }
        double Sp_Bolli { get; set; }
        double Sp_Altro1 { get; set; }
        double Sp_Altro2 { get; set; }
        string Sp_Incasso_CodIva { get; set; }
        string Sp_Trasporto_CodIva { get; set; }
        string Sp_Bolli_CodIva { get; set; }
        string Sp_Altro1_CodIva { get; set; }
        string Sp_Altro2_CodIva { get; set; }
        string Sp_Altro1_Descrizione { get; set; }
        string Sp_Altro2_Descrizione { get; set; }
        string NoteTipoDoc { get; set; }
        double TipoFattura { get; set; }
        string CodVt { get; set; }
        string RagSocVettore { get; set; }
        string PIvaVettore { get; set; }
        string CodDiv { get; set; }
        string CodFiscVettore { get; set; }
        byte TipoPag { get; set; }
        /// <summary>
        /// Twelve integer slots, scad1 to scad12, sit beside Finemese and TipoPag. ScadenzeDoc
        /// separately holds instalments with an amount and a due date.
        /// </summary>
        int scad1 { get; set; }
        int scad2 { get; set; }
        int scad3 { get; set; }
        int scad4 { get; set; }
        int scad5 { get; set; }
        int scad6 { get; set; }
        int scad7 { get; set; }
        int scad8 { get; set; }
        int scad9 { get; set; }
        int scad10 { get; set; }
        int scad11 { get; set; }
        int scad12 { get; set; }
        bool Finemese { get; set; }
        string NsBanca { get; set; }
        string NsIBAN { get; set; }
        string NsABI { get; set; }
        string NsCAB { get; set; }
        string NsBIC { get; set; }
        string Banca { get; set; }
        string IBAN { get; set; }
        string Abi { get; set; }
        string Cab { get; set; }
        bool PF { get; set; }
        double Sconto1D { get; set; }
        double Sconto2D { get; set; }
        double Sconto3D { get; set; }
        double Sconto4D { get; set; }
        int Ncolli { get; set; }
        string Aspetto { get; set; }
        double PesoNetto { get; set; }
        double PesoTotale { get; set; }
        System.DateTime DataOraRitiro { get; set; }
        string SpedCodUfficioPA { get; set; }
        /// <summary>
        /// Typed by an enum nested in the TestataDoc class, so COM callers see that enum type.
        /// </summary>
        TestataDoc.TipoSoggettoFattEl TipoSoggettoPA { get; set; }
        string PEC { get; set; }
        string Vett_ISO { get; set; }
        bool RitAcconto { get; set; }
        double RitAccontoPerc { get; set; }
        double EnasarcoPerc { get; set; }
        double EnasarcoImp { get; set; }
        string RiferimentiAmministrazione { get; set; }
        string Sped_RS { get; set; }
        string Sped_Ind { get; set; }
        string Sped_NumCivico { get; set; }
        string Sped_CAP { get; set; }
        string Sped_Località { get; set; }
        string Sped_Pr { get; set; }
        string Sped_ISONazione { get; set; }
        string Libero1_Sped { get; set; }
        string StabOrg_Indirizzo { get; set; }
        string StabOrg_CAP { get; set; }
        string StabOrg_Comune { get; set; }
        string StabOrg_Provincia { get; set; }
        string StabOrg_ISONazione { get; set; }
        string RapFis_Denominazione { get; set; }
        string RapFis_Nome { get; set; }
        string RapFis_Cognome { get; set; }
        string RapFis_PartitaIVA { get; set; }
        string RapFis_ISONazione { get; set; }
        double RitAccontoImporto { get; set; }
        string NEsportazione { get; set; }
        double Sp_Bolli_ImportoPredefinito { get; set; }
        double Sp_Bolli_ImponibileSoggetto { get; set; }
        double Sp_Bolli_ImponibileSogliaApplicazione { get; set; }
        bool NoteIntentoSoloSuPrimaRiga { get; set; }
        DatiAzienda DatiAzienda { get; set; }
        /// <summary>
        /// InserisciDatiAggiuntivi reads RigheDoc to turn the line numbers in RifNRiga into NRigaR
        /// values.
        /// </summary>
        RigheDoc RigheDoc { get; set; }
        ScadenzeDoc ScadenzeDoc { get; set; }
        /// <summary>
        /// Entries are filtered by their Tipo byte, giving one XML block per matching entry. A null
        /// list writes no additional-data blocks.
        /// </summary>
        ElencoDatiAggiuntivi ElencoDatiAggiuntivi { get; set; }
        AliquoteIvaDoc AliquoteIvaDoc { get; set; }
        ClassiGeneriche Dichiarazioni_Intento { get; set; }
        ClassiGeneriche CausaleFE { get; set; }
        ClassiGeneriche DatiCassaPrevidenziale { get; set; }
        ClassiGeneriche Allegati { get; set; }

        /// <summary>
        /// Takes the company data as an argument. Esito passes testataDoc.DatiAzienda, but any
        /// DatiAzienda may be given.
        /// </summary>
        string ControlloDatiAzienda(DatiAzienda DatiAz);
        /// <summary>
        /// Also takes a TestataDoc, so the header checked can differ from the object the call is
        /// made on. Esito passes the same object for both.
        /// </summary>
        string ControlloDatiFattura(TestataDoc testataDoc);
        string CreaTracciatoXml(TestataDoc testataDoc);
        /// <summary>
        /// Unlike CreaTracciatoXml, it also takes a file path.
        /// </summary>
        string CreaJson(TestataDoc testataDoc, string PercorsoFileJson);
    }
}
