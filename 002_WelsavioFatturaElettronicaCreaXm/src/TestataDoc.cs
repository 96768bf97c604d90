/*
 * Models a document header that owns the whole tree of DatiAzienda, RigheDoc, ScadenzeDoc,
 * AliquoteIvaDoc and ClassiGeneriche lists, and offers checks and exports over it to COM clients.
 * ControlloDatiAzienda and ControlloDatiFattura each gather one message line per problem into a
 * StringBuilder and return null when none was found, so null means the data passed.
 * CreaTracciatoXml hands the document to AAAXML.EsportaInCartella2022 and turns any exception into
 * a string starting with "ko ". CreaJson serializes the same tree to a file with Json.NET. Each
 * method works on the object passed in, not on this, and none calls another, so running the checks
 * before an export is up to the caller.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Welsavio.Utility;
using Newtonsoft.Json;

namespace Welsavio.FatturaElettronicaCreaXml
{
    /// <summary>
    /// COM clients create this class through the ProgId ending in Fattura, not through the class
    /// name.
    /// </summary>
    [ComVisible(true),
        Guid("83B7C05D-97CC-430B-9AD5-74943775D50F"),
        ClassInterface(ClassInterfaceType.None),
        ProgId("Welsavio.FatturaElettronicaCreaXml.Fattura")]

    public class TestataDoc
        : ITestataDoc
    {
        /// <summary>
        /// Chooses which recipient check ControlloDatiFattura applies. PEC needs the PEC property,
        /// Intermediario needs CodUfficioPA unless PF is set, and PubblicaAmministrazione needs
        /// CodUfficioPA. NonGestito, which is also the default value 0, triggers none of these
        /// checks.
        /// </summary>
        public enum TipoSoggettoFattEl
        {
            NonGestito = 0,
            PubblicaAmministrazione = 1,
            Intermediario = 2,
            PEC = 3
        }

        #region Properties
        public int IdDoc { get; set; }
        public string IdDocEnt { get; set; }
        public string TipoDoc { get; set; }
        public string RegistroIva { get; set; }
        public int NDoc { get; set; }
        public string Suffisso { get; set; }
        public int Anno { get; set; }
        public string Divisa { get; set; }
        public DateTime DataDoc { get; set; }
        public double Totdoc { get; set; }

        public double ImportoPartita { get; set; }
        public string CausVendita { get; set; }
        public string Note { get; set; }
        public string NoteIntento { get; set; }
        public double libero3 { get; set; }
        public string Rifaccorp { get; set; }
        public double ScontoMaggiorazioneFE { get; set; }
        public Byte TipoAnag { get; set; }
        public int IdAnag { get; set; }
        public string CodUfficioPA { get; set; }
        public string RagioneSociale { get; set; }
        public string Rag2 { get; set; }
        public string Indirizzo { get; set; }
        public string NumCivico { get; set; }
        public string CAP { get; set; }
        public string Località { get; set; }
        public string Provincia { get; set; }
        public string ISONazione { get; set; }
        public string PartitaIVA { get; set; }
        public string CodiceFiscale { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
        public string TipoDocPA { get; set; }
        public string CodPagPA { get; set; }
        public Byte Sp_Incasso_TipoIva { get; set; }
        public Byte Sp_Trasporto_TipoIva { get; set; }
        public Byte Sp_Bolli_TipoIva { get; set; }
        public string Sp_Incasso_Natura { get; set; }
        public string Sp_Trasporto_Natura { get; set; }
        public string Sp_Bolli_Natura { get; set; }
        public string Sp_Altro1_Natura { get; set; }
        public string Sp_Altro2_Natura { get; set; }
        public double Sp_Incasso_Aliquota { get; set; }
        public double Sp_Trasporto_Aliquota { get; set; }
        public double Sp_Bolli_Aliquota { get; set; }
        public double Sp_Altro1_Aliquota { get; set; }
        public double Sp_Altro2_Aliquota { get; set; }
        /// <summary>
        /// A non-zero Sp_Incasso, Sp_Trasporto or Sp_Bolli triggers the nature checks in
        /// ControlloDatiFattura. Sp_Altro1 and Sp_Altro2 get no check there.
        /// </summary>
        public double Sp_Incasso { get; set; }
        public double Sp_Trasporto { get; set; }
        public double Sp_Bolli { get; set; }
        public double Sp_Altro1{ get; set; }
        public double Sp_Altro2 { get; set; }
        public string Sp_Incasso_CodIva { get; set; }
        public string Sp_Trasporto_CodIva { get; set; }
        public string Sp_Bolli_CodIva { get; set; }
        public string Sp_Altro1_CodIva { get; set; }
        public string Sp_Altro2_CodIva { get; set; }
        public string Sp_Altro1_Descrizione { get; set; }
        public string Sp_Altro2_Descrizione { get; set; }
        public string NoteTipoDoc { get; set; }
        /// <summary>
        /// Stored as a double but compared exactly with 2 to enable the carrier checks.
        /// </summary>
        public double TipoFattura { get; set; }
        public string CodVt { get; set; }
        public string RagSocVettore { get; set; }
        public string PIvaVettore { get; set; }
        public string CodDiv { get; set; }
        public string CodFiscVettore { get; set; }
        public Byte TipoPag { get; set; }
        public int scad1 { get; set; }
        public int scad2 { get; set; }
        public int scad3 { get; set; }
        public int scad4 { get; set; }
        public int scad5 { get; set; }
        public int scad6 { get; set; }
        public int scad7 { get; set; }
        public int scad8 { get; set; }
        public int scad9 { get; set; }
        public int scad10 { get; set; }
        public int scad11 { get; set; }
        public int scad12 { get; set; }
        public bool Finemese { get; set; }

        public string NsBanca { get; set; }
        public string NsIBAN { get; set; }
        public string NsABI { get; set; }
        public string NsCAB { get; set; }
        public string NsBIC { get; set; }
        public string Banca { get; set; }
        public string IBAN { get; set; }
        public string Abi { get; set; }
        public string Cab { get; set; }
        /// <summary>
        /// When true, an Italian customer is checked by Nome and Cognome instead of RagioneSociale
        /// and tax codes. An empty CodUfficioPA is also accepted for Intermediario.
        /// </summary>
        public bool PF { get; set; }
        public double Sconto1D { get; set; }
        public double Sconto2D { get; set; }
        public double Sconto3D { get; set; }
        public double Sconto4D { get; set; }
        public int Ncolli { get; set; }
        public string Aspetto { get; set; }
        public double PesoNetto { get; set; }
        public double PesoTotale { get; set; }
        public DateTime DataOraRitiro { get; set; }

        public string SpedCodUfficioPA { get;set;}
        /// <summary>
        /// Defaults to NonGestito when never set.
        /// </summary>
        public TipoSoggettoFattEl TipoSoggettoPA { get; set; }
        public string PEC { get; set; }
        public string Vett_ISO { get; set; }
        /// <summary>
        /// When true, ControlloDatiFattura dereferences DatiAzienda. DatiAzienda must then be set,
        /// or the check throws NullReferenceException.
        /// </summary>
        public bool RitAcconto { get; set; }
        public double RitAccontoPerc { get; set; }
        public double EnasarcoPerc { get; set; }
        public double EnasarcoImp { get; set; }
        public string RiferimentiAmministrazione { get; set; }
        public string Sped_RS { get; set; }
        public string Sped_Ind { get; set; }
        public string Sped_NumCivico { get; set; }
        public string Sped_CAP { get; set; }
        public string Sped_Località { get; set; }
        public string Sped_Pr { get; set; }
        public string Sped_ISONazione { get; set; }
        public string Libero1_Sped { get; set; }
        public string StabOrg_Indirizzo { get; set; }
        public string StabOrg_CAP { get; set; }
        public string StabOrg_Comune { get; set; }
        public string StabOrg_Provincia { get; set; }
        public string StabOrg_ISONazione { get; set; }
        public string RapFis_Denominazione { get; set; }
        public string RapFis_Nome { get; set; }
        public string RapFis_Cognome { get; set; }
        public string RapFis_PartitaIVA { get; set; }
        public string RapFis_ISONazione { get; set; }
        public double RitAccontoImporto { get; set; }
        public string NEsportazione { get; set; }
        public double Sp_Bolli_ImportoPredefinito { get; set; }
        public double Sp_Bolli_ImponibileSoggetto { get; set; }
        public double Sp_Bolli_ImponibileSogliaApplicazione { get; set; }
        public bool NoteIntentoSoloSuPrimaRiga { get; set; }
        public DatiAzienda DatiAzienda { get; set; }
        /// <summary>
        /// Null or empty is reported as a missing body. Otherwise the lines are scanned for
        /// zero-rate entries without a nature.
        /// </summary>
        public RigheDoc RigheDoc { get; set; }
        public ScadenzeDoc ScadenzeDoc { get; set; }
        public ElencoDatiAggiuntivi ElencoDatiAggiuntivi { get; set; }
        public AliquoteIvaDoc AliquoteIvaDoc { get; set; }
        /// <summary>
        /// These lists are not created by the class and stay null until the caller assigns them.
        /// Json.NET then writes them as null.
        /// </summary>
        public ClassiGeneriche Dichiarazioni_Intento { get; set; }
        public ClassiGeneriche CausaleFE { get; set; }
        public ClassiGeneriche DatiCassaPrevidenziale { get; set; }
        public ClassiGeneriche Allegati { get; set; }
        #endregion

        /// <summary>
        /// Validates a DatiAzienda record and returns every problem at once, one message per line,
        /// or null if there are none. DatiAz must not be null. IsNullOrEmpty is used throughout, so
        /// a value of only spaces counts as filled.
        /// </summary>
        public string ControlloDatiAzienda(DatiAzienda DatiAz)
        {
            StringBuilder sb = new StringBuilder();

            // The non-person branch needs RagioneSociale, PartitaIva and a consistent register
            // group. A person needs Cognome, Nome and CodiceFiscale instead.
            if (!DatiAz.PFisica)
            {
                if (String.IsNullOrEmpty(DatiAz.RagioneSociale))
                    sb.AppendLine("Ragione sociale / denominazione azienda non specificata.");
                if (String.IsNullOrEmpty(DatiAz.PartitaIva))
                    sb.AppendLine("Partita IVA mancante.");
                
                // The register group is accepted in only two shapes: both codes filled with
                // SocioUnico and StatoLiquidazione not 2, or both codes empty with both equal to
                // 2. For example, both codes filled with SocioUnico 2 falls through to the
                // message. All empty with SocioUnico 0 also gets the message.
                if ((!String.IsNullOrEmpty(DatiAz.ProvUfficioREA)) && (!String.IsNullOrEmpty(DatiAz.REA)) && (DatiAz.SocioUnico!= 2) && (DatiAz.StatoLiquidazione != 2))
                {
                }
                else if ((String.IsNullOrEmpty(DatiAz.ProvUfficioREA)) && (String.IsNullOrEmpty(DatiAz.REA)) && (DatiAz.SocioUnico == 2) && (DatiAz.StatoLiquidazione == 2))
                {
                }
                else
                {
                    sb.AppendLine("I dati relativi all'iscrizione al registro imprese devono essere compilati tutti o lasciati tutti in bianco.");
                }
             
            }
            else
            {
                if (String.IsNullOrEmpty(DatiAz.Cognome) || String.IsNullOrEmpty(DatiAz.Nome))
                    sb.AppendLine("Nome e/o cognome persona fisica non specificati.");
                if (String.IsNullOrEmpty(DatiAz.CodiceFiscale))
                    sb.AppendLine("Codice fiscale mancante.");
            }
            // Checked for companies and persons alike, and one message covers any of the three
            // being empty.
            if (String.IsNullOrEmpty(DatiAz.Indirizzo) || (String.IsNullOrEmpty(DatiAz.CAP) || String.IsNullOrEmpty(DatiAz.Località)))
                sb.AppendLine("Indirizzo, CAP o località mancanti.");
            if (String.IsNullOrEmpty(DatiAz.RegimeFiscale))
                sb.AppendLine("Regime fiscale non specificato.");

            // Success is signalled by null, not by an empty string.
            return sb.Length > 0 ? sb.ToString() : null;
        }

        /// <summary>
        /// Checks recipient, customer, body, VAT natures, payment and carrier data, and returns the
        /// accumulated messages or null. Every check runs even after earlier failures, so one call
        /// reports all problems found.
        /// </summary>
        public string ControlloDatiFattura(TestataDoc testataDoc)
        {
            StringBuilder sb = new StringBuilder();

            //Destinatario
            if (testataDoc.TipoSoggettoPA == TipoSoggettoFattEl.PEC)
            {
                if (String.IsNullOrEmpty(testataDoc.PEC))
                    sb.AppendLine("Indirizzo PEC Mancante.");
            }
            // For Intermediario, a customer with PF set may omit the recipient code.
            if (testataDoc.TipoSoggettoPA == TipoSoggettoFattEl.Intermediario)
            {
                if ((String.IsNullOrEmpty(testataDoc.CodUfficioPA)) && (!testataDoc.PF))
                    sb.AppendLine("Codice Destinatario (Intermediario) mancante. Inserire il dato nell'anagrafica cliente.");
            }
            if (testataDoc.TipoSoggettoPA == TipoSoggettoFattEl.PubblicaAmministrazione)
            {
                if (String.IsNullOrEmpty(testataDoc.CodUfficioPA))
                    sb.AppendLine("Codice ufficio pubblica amministrazione mancante. Inserire il dato nell'anagrafica cliente.");
            }
            if (String.IsNullOrEmpty(testataDoc.ISONazione))
                sb.AppendLine("Codice ISO nazione del cliente mancante o errato nel formato.");
            // This is an exact, case-sensitive comparison, so only "IT" enables the Italian
            // customer checks. Values such as "it" or " IT" skip them.
            if (testataDoc.ISONazione == "IT")
            {
                if (!testataDoc.PF)
                {
                    // Either PartitaIVA or CodiceFiscale is enough, and the message appears only
                    // when both are empty.
                    if ((String.IsNullOrEmpty(testataDoc.PartitaIVA)) && (String.IsNullOrEmpty(testataDoc.CodiceFiscale)))
                        sb.AppendLine("Codice Fiscale e Partita Iva del cliente mancanti.");
                    if (String.IsNullOrEmpty(testataDoc.RagioneSociale))
                        sb.AppendLine("Ragione sociale del cliente mancante.");
                }
                else
                {
                    if ((String.IsNullOrEmpty(testataDoc.Nome)) || (String.IsNullOrEmpty(testataDoc.Cognome)))
                        sb.AppendLine("Nome e cognome persona fisica del cliente mancante.");
                }
            }
            if ((testataDoc.RigheDoc == null) || (testataDoc.RigheDoc.Count == 0))
                sb.AppendLine("Manca il corpo del documento.");
            // Only the causale from DatiAzienda is checked here. RitAccontoPerc and
            // RitAccontoImporto are not.
            if (testataDoc.RitAcconto)
                if (String.IsNullOrEmpty(testataDoc.DatiAzienda.CausalePagamentoRitAcc))
                    sb.AppendLine("Causale pagamento ritenuta acconto mancante: compilare la causale (A,B,C...) in Setup \\ Generali \\ Contabili");

            // For an "IT" customer, CAP, Indirizzo, Località and Provincia must all be filled, and
            // any one empty produces the message.
            if (testataDoc.ISONazione == "IT")
                if ((String.IsNullOrEmpty(testataDoc.CAP) || (String.IsNullOrEmpty(testataDoc.Indirizzo) || String.IsNullOrEmpty(testataDoc.Località))) || String.IsNullOrEmpty(testataDoc.Provincia))
                    sb.AppendLine("Indirizzo, CAP, località e provincia del cliente non compilati nella loro interezza.");
                else if (String.IsNullOrEmpty(testataDoc.Indirizzo) || String.IsNullOrEmpty(testataDoc.Località))
                    sb.AppendLine("Indirizzo e località del cliente non compilati nella loro interezza.");
            // These two codes are required for every document, whatever the nation or recipient
            // type.
            if (String.IsNullOrEmpty(testataDoc.TipoDocPA))
                sb.AppendLine("Manca il tipo di documento valido. Correggerlo nelle impostazioni documenti.");
            if (String.IsNullOrEmpty(testataDoc.CodPagPA))
                sb.AppendLine("Manca il tipo di pagamento valido. Correggerlo nella maschera Pagamenti.");
            // Flags lines with Aliquota exactly 0, a non-zero Totriga and no NaturaPA. For
            // example, Aliquota 0, Totriga 12.5 and NaturaPA "" is flagged, while the same line
            // with Totriga 0 passes. Only one message is added, however many lines match.
            if (testataDoc.RigheDoc != null && testataDoc.RigheDoc.Where(a => a.Aliquota == 0 && string.IsNullOrEmpty(a.NaturaPA) && a.Totriga!=0).ToList().Count > 0)
                sb.AppendLine("Il documento contiene articoli non soggetti, esenti o esclusi ma i relativi codici IVA non indicano la natura. Apportare le correzioni nelle impostazioni dei codici IVA.");
            // Sp_Bolli needs Sp_Bolli_Natura whatever its rate, while Sp_Incasso and Sp_Trasporto
            // need a nature only when their rate is 0. For example, Sp_Trasporto 10 at rate 22
            // with no nature passes, but at rate 0 it fails.
            if (testataDoc.Sp_Bolli != 0)
                if(string.IsNullOrEmpty(testataDoc.Sp_Bolli_Natura))
                    sb.AppendLine("Il codice IVA delle spese bolli non riporta la natura. Correggerlo nelle impostazioni codici IVA.");
            if (testataDoc.Sp_Incasso!= 0)
                if(string.IsNullOrEmpty(testataDoc.Sp_Incasso_Natura) && testataDoc.Sp_Incasso_Aliquota==0)
                    sb.AppendLine("Il codice IVA delle spese d'incasso  non riporta la natura. Correggerlo nelle impostazioni codici IVA.");
            // The message embeds the amount through ToString(), so it is formatted by the current
            // culture.
            if (testataDoc.Sp_Trasporto != 0)
                if(string.IsNullOrEmpty(testataDoc.Sp_Trasporto_Natura) && testataDoc.Sp_Trasporto_Aliquota == 0)
                    sb.AppendLine("Il codice IVA delle spese di trasporto (" + testataDoc.Sp_Trasporto.ToString() + ") non riporta la natura. Correggerlo nelle impostazioni codici IVA.");
            // Carrier checks run only when TipoFattura is 2 and a carrier name is given. An empty
            // RagSocVettore skips both checks.
            if (testataDoc.TipoFattura == 2)
            {
                if (!String.IsNullOrEmpty(testataDoc.RagSocVettore))
                {
                    if (String.IsNullOrEmpty(testataDoc.PIvaVettore))
                        sb.AppendLine("Manca la partita IVA del vettore.");
                    if (String.IsNullOrEmpty(testataDoc.Vett_ISO))
                        sb.AppendLine("Manca la nazione del vettore.");
                }
            }

            // Same null-on-success contract as ControlloDatiAzienda.
            return sb.Length > 0 ? sb.ToString() : null;
        }
        /// <summary>
        /// Produces the XML output by delegating to AAAXML.EsportaInCartella2022 and returns its
        /// string unchanged. Any exception is caught and returned as "ko " followed by its message,
        /// so failures arrive as a value rather than as a thrown error.
        /// </summary>
        public string CreaTracciatoXml(TestataDoc testataDoc)
        {
            string risultato;
            try
            { 
                risultato = AAAXML.EsportaInCartella2022(testataDoc);
                testataDoc = null;
                GC.Collect();
                return risultato;
            }
            catch (Exception ex)
            {
                risultato = "ko " + ex.Message;
            }
            return risultato;
        }
        /// <summary>
        /// Writes the whole object graph as JSON to PercorsoFileJson, nested lists included,
        /// replacing any existing file. Serialization and file errors are not caught and reach the
        /// caller. "Ok" is returned only after a successful write.
        /// </summary>
        public string CreaJson(TestataDoc testataDoc, string PercorsoFileJson)
        {
            string json = JsonConvert.SerializeObject(testataDoc);
            System.IO.File.WriteAllText(PercorsoFileJson, json);
            return "Ok";
        }
    }
}
