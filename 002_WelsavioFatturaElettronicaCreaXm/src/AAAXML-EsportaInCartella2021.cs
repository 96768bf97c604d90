/*
 * Builds one complete electronic invoice XML document for a TestataDoc by concatenating strings,
 * and returns it. TipoAnag selects the roles. With 0, the company in DatiAzienda is the seller and
 * the document's party is the buyer. With 1, the party is written as seller, the company as buyer,
 * and SoggettoEmittente CC is added. A first pass stores NRigaR on each counted row and reserves
 * extra numbers for its CONAI, RAEE and storno lines. Order references, delivery-note references
 * and DettaglioLinee must then walk those numbers in the same order. Footer lines, the per-rate
 * summary, payment terms and attachments follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    static partial class AAAXML
    {
        //*********************************************************************
        // ESPORTA IN CARTELLA VERSIONE 2021
        //*********************************************************************
        public static string EsportaInCartella2021(TestataDoc db)
        {
            // The StringUtility instance supplies ReplaceNonBasicLatinAndSupplement and
            // ReplaceNonBasicLatin. Addresses, place names, descriptions and codes pass through
            // one of them with a replacement string: usually a space, and an empty string for
            // article code values.
            StringUtility sUtil = new StringUtility();
            // Every element line in the output ends with this CR LF pair, including the closing
            // root tag, so the result has one element per line.
            string riga = "\r\n";
            // The whole document builds up in s, and each step reassigns it. The count passed to
            // RipetiCarattere before each tag grows by two with each nesting level, from 2 just
            // under the root to 12 inside the carrier's IdFiscaleIVA.
            string s = "";
            // contaNrigaR is reused for three jobs: the numbering pass, the order references, and
            // the detail lines. Each phase resets it or reloads it from NRigaR before use. n only
            // receives the TryParse output in the delivery-note block.
            int n = 0, contaNrigaR;
            // Scratch value for a name or address after length limiting. Later it also holds each
            // 1000-character slice of the long note fields.
            string limitato;

            //***** INTESTAZIONE DOCUMENTO *****
            s = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + riga;
            // Il tag seguente diventa obbligatorio dal 1/1/2018
            if (db.TipoSoggettoPA == TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione)
                s += "<p:FatturaElettronica versione=\"FPA12\" " + riga;
            else
                s += "<p:FatturaElettronica versione=\"FPR12\"" + riga;
            // These namespace and schemaLocation attributes complete the root start tag opened
            // just above. The root stays open until the last append before the return.
            s += "xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"" + riga;
            s += "xmlns:p=\"http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2\"" + riga;
            s += "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" + riga;
            s += "xsi:schemaLocation=\"http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2 fatturaordinaria_v1.2.xsd \">" + riga;

            //***** FatturaElettronicaHeader *******************************************
            s = RipetiCarattere(s, ' ', 2) + "<FatturaElettronicaHeader>" + riga;
            //***** DATI TRASMISSIONE *****
            s = RipetiCarattere(s, ' ', 4) + "<DatiTrasmissione>" + riga;
            //***** IDTRASMITTENTE *****
            s = RipetiCarattere(s, ' ', 6) + "<IdTrasmittente>" + riga;
            // IdTrasmittente uses the literal country IT, whatever ISONazione the document's party
            // has.
            s = RipetiCarattere(s, ' ', 8) + "<IdPaese>IT</IdPaese>" + riga;
            s = RipetiCarattere(s, ' ', 8) + "<IdCodice>";
            // The company's CodiceFiscale is preferred here. PartitaIva is used only when the
            // fiscal code is null or empty.
            if (!String.IsNullOrEmpty(db.DatiAzienda.CodiceFiscale))
                s += db.DatiAzienda.CodiceFiscale + "</IdCodice>" + riga;
            else
                s += db.DatiAzienda.PartitaIva + "</IdCodice>" + riga;
            s = RipetiCarattere(s, ' ', 6) + "</IdTrasmittente>" + riga;
            //***** FINE DELL'ID TRASMITTENTE **********************

            //***** PROGRESSIVO DELL'INVIO *************************
            s = RipetiCarattere(s, ' ', 6) + "<ProgressivoInvio>" + db.NEsportazione + "</ProgressivoInvio>" + riga;   //non devono esserci lettere
            //***** FINE DEL PROGRESSIVO DELL'INVIO ****************
            //***** FORMATO TRASMISSIONE ***************************
            if (db.TipoAnag == 0)   //cliente
            {
                // Only a customer document (TipoAnag 0) can address an office code. For a PA
                // subject the destination is SpedCodUfficioPA when it is set, otherwise
                // CodUfficioPA, and the format is FPA12.
                if (db.TipoSoggettoPA == TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione)   //PA
                {
                    s = RipetiCarattere(s, ' ', 6) + "<FormatoTrasmissione>FPA12</FormatoTrasmissione>" + riga;
                    // The preference for SpedCodUfficioPA over CodUfficioPA is repeated for
                    // non-private intermediary customers a few lines below, so both branches
                    // choose the code in the same way.
                    s = RipetiCarattere(s, ' ', 6) + "<CodiceDestinatario>" + (String.IsNullOrEmpty(db.SpedCodUfficioPA) ? db.CodUfficioPA : db.SpedCodUfficioPA) + "</CodiceDestinatario>" + riga;
                }
                else
                {
                    s = RipetiCarattere(s, ' ', 6) + "<FormatoTrasmissione>FPR12</FormatoTrasmissione>" + riga;
                    // An intermediary customer is addressed through the intermediary's office
                    // code, unless PF marks a private person, who gets the seven-zero code.
                    if (db.TipoSoggettoPA == TestataDoc.TipoSoggettoFattEl.Intermediario)  //cliente intermediario
                    {
                        if (db.PF)  // privatao
                            s = RipetiCarattere(s, ' ', 6) + "<CodiceDestinatario>0000000</CodiceDestinatario>" + riga;
                        else //intermediario
                            s = RipetiCarattere(s, ' ', 6) + "<CodiceDestinatario>" + (String.IsNullOrEmpty(db.SpedCodUfficioPA) ? db.CodUfficioPA : db.SpedCodUfficioPA) + "</CodiceDestinatario>" + riga;
                    }
                    else
                    {
                        // Every other non-PA customer gets the seven-zero code. A PEC address, if
                        // stored, is added afterwards in PECDestinatario.
                        s = RipetiCarattere(s, ' ', 6) + "<CodiceDestinatario>0000000</CodiceDestinatario>" + riga;
                    }
                }
            }
            else     //SEDE O DATI AGGIUNTIVI
            {
                // When TipoAnag is not 0, the format is FPR12 with the seven-zero code, without
                // looking at TipoSoggettoPA.
                s = RipetiCarattere(s, ' ', 6) + "<FormatoTrasmissione>FPR12</FormatoTrasmissione>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "<CodiceDestinatario>0000000</CodiceDestinatario>" + riga;
            }

            //***** RECAPITI DEL TRASMITTENTE **********************************
            if (!String.IsNullOrEmpty(db.DatiAzienda.NumeroTelefono) || !String.IsNullOrWhiteSpace(db.DatiAzienda.Email))
            {
                // ContattiTrasmittente is opened only if at least one child will be written. Each
                // child is then tested with the same check as in the outer condition, so the
                // element never comes out empty.
                s = RipetiCarattere(s, ' ', 6) + "<ContattiTrasmittente>" + riga;
                // FormattaTelefono receives 12 as its second argument for every phone and fax
                // number in this document.
                if (!String.IsNullOrEmpty(db.DatiAzienda.NumeroTelefono))
                    s = RipetiCarattere(s, ' ', 8) + "<Telefono>" + FormattaTelefono(db.DatiAzienda.NumeroTelefono, 12) + "</Telefono>" + riga;
                if (!String.IsNullOrWhiteSpace(db.DatiAzienda.Email))
                    s = RipetiCarattere(s, ' ', 8) + "<Email>" + db.DatiAzienda.Email + "</Email>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</ContattiTrasmittente>" + riga;
            }
            //***** FINE DEI RECAPITI DEL TRASMITTENTE **************

            //***** PEC CESSIONARIO *******************************************
            if (db.TipoAnag == 0)
            {
                // PECDestinatario is written only for a customer document whose subject is neither
                // PA nor intermediary and whose PEC is non-blank. These are among the cases that
                // received the seven-zero destination code above.
                if (db.TipoSoggettoPA != TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione && db.TipoSoggettoPA != TestataDoc.TipoSoggettoFattEl.Intermediario && !String.IsNullOrWhiteSpace(db.PEC))
                    s = RipetiCarattere(s, ' ', 6) + "<PECDestinatario>" + db.PEC + "</PECDestinatario>" + riga;
            }
            //***** FINE PEC DEL RAPPRESENTANTE FISCALE O CESSIONARIO ******

            s = RipetiCarattere(s, ' ', 4) + "</DatiTrasmissione>" + riga;
            //***** FINE DATI TRASMISSIONE *****


            //***** CedentePrestatore *******************************************
            s = RipetiCarattere(s, ' ', 4) + "<CedentePrestatore>" + riga;
            //***** DatiAnagrafici *****
            s = RipetiCarattere(s, ' ', 6) + "<DatiAnagrafici>" + riga;
            //***** IdFiscaleIVA *****
            s = RipetiCarattere(s, ' ', 8) + "<IdFiscaleIVA>" + riga;
            // In the TipoAnag 1 case, the party's ISONazione and PartitaIVA identify the seller.
            // In every other case the company's PartitaIva is used, under the literal country IT.
            if (db.TipoAnag == 1)
            {
                s = RipetiCarattere(s, ' ', 10) + "<IdPaese>" + db.ISONazione + "</IdPaese>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<IdCodice>" + db.PartitaIVA + "</IdCodice>" + riga;
            }
            else
            {
                s = RipetiCarattere(s, ' ', 10) + "<IdPaese>IT</IdPaese>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<IdCodice>" + db.DatiAzienda.PartitaIva + "</IdCodice>" + riga;
            }
            s = RipetiCarattere(s, ' ', 8) + "</IdFiscaleIVA>" + riga;
            //***** FINE ID FISCALE IVA ************

            //***** CODICE FISCALE *****
            if (db.TipoAnag == 0)
            {
                // CodiceFiscale is optional for the seller. The element is omitted when the chosen
                // source (the company's code, or the party's in the swapped case) is null or
                // empty.
                if (!String.IsNullOrEmpty(db.DatiAzienda.CodiceFiscale))
                    s = RipetiCarattere(s, ' ', 8) + "<CodiceFiscale>" + db.DatiAzienda.CodiceFiscale + "</CodiceFiscale>" + riga;
            }
            else
            {
                // The party's fiscal code is written as stored, without the ToUpper applied to
                // buyer fiscal codes further down.
                if (!String.IsNullOrEmpty(db.CodiceFiscale))
                    s = RipetiCarattere(s, ' ', 8) + "<CodiceFiscale>" + db.CodiceFiscale + "</CodiceFiscale>" + riga;
            }
            //***** FINE CODICE FISCALE *****

            //***** ANAGRAFICA ******
            if (db.TipoAnag == 0)  //sede del cliente
            {
                // The company is the seller here. The name joins RagioneSociale and
                // RagioneSociale2, and RegimeFiscale comes from DatiAzienda. In the other branch
                // RegimeFiscale is the literal RF18.
                s = RipetiCarattere(s, ' ', 8) + "<Anagrafica>" + riga;
                // Trim removes the trailing space left when RagioneSociale2 is empty. The combined
                // name is capped at 80 characters.
                limitato = (db.DatiAzienda.RagioneSociale + " " + db.DatiAzienda.RagioneSociale2).Trim();
                // The limit of 80 is passed after the two name parts are joined, so it applies to
                // the combined Denominazione and not to each part.
                limitato = XMLEscape(limitato, 80);
                s = RipetiCarattere(s, ' ', 10) + "<Denominazione>" + limitato + "</Denominazione>" + riga;
                // CodEORI is written only when the company has one. The element sits inside
                // Anagrafica, after Denominazione.
                if (!String.IsNullOrEmpty(db.DatiAzienda.CodEORI))
                    s = RipetiCarattere(s, ' ', 10) + "<CodEORI>" + db.DatiAzienda.CodEORI + "</CodEORI>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</Anagrafica>" + riga;
                //***** REGIME FISCALE *****                                  
                s = RipetiCarattere(s, ' ', 8) + "<RegimeFiscale>" + db.DatiAzienda.RegimeFiscale + "</RegimeFiscale>" + riga;
            }
            else    //solo dati aggiuntivi
            {
                // In the swapped case, Rag2 is appended after a single space only when it is not
                // empty. For example, RagioneSociale ACME with Rag2 SRL gives ACME SRL, and an
                // empty Rag2 gives ACME alone.
                s = RipetiCarattere(s, ' ', 8) + "<Anagrafica>" + riga;
                limitato = XMLEscape(((String.IsNullOrEmpty(db.Rag2)) ? db.RagioneSociale : db.RagioneSociale + " " + db.Rag2), 80);
                s = RipetiCarattere(s, ' ', 10) + "<Denominazione>" + limitato + "</Denominazione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</Anagrafica>" + riga;
                //***** REGIME FISCALE *****
                s = RipetiCarattere(s, ' ', 8) + "<RegimeFiscale>RF18</RegimeFiscale>" + riga;
            }
            s = RipetiCarattere(s, ' ', 6) + "</DatiAnagrafici>" + riga;
            //***** FINE DATI ANAGRAFICI *****

            //***** SEDE *****
            if (db.TipoAnag == 0)
            {
                // Company address block. Indirizzo and Comune are escaped with limit 60, then
                // passed through ReplaceNonBasicLatinAndSupplement with a space. CAP is written as
                // stored, and Nazione is the literal IT.
                s = RipetiCarattere(s, ' ', 6) + "<Sede>" + riga;
                limitato = XMLEscape(db.DatiAzienda.Indirizzo, 60);
                // Here the character replacement runs after XMLEscape. This is the reverse of the
                // order used for line descriptions, which are replaced first and escaped second.
                limitato = sUtil.ReplaceNonBasicLatinAndSupplement(limitato, " ");
                s = RipetiCarattere(s, ' ', 8) + "<Indirizzo>" + limitato + "</Indirizzo>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<CAP>" + db.DatiAzienda.CAP + "</CAP>" + riga;
                limitato = XMLEscape(db.DatiAzienda.Località, 60);
                limitato = sUtil.ReplaceNonBasicLatinAndSupplement(limitato, " ");
                s = RipetiCarattere(s, ' ', 8) + "<Comune>" + limitato + "</Comune>" + riga;
                // Provincia is optional. When present it is upper-cased, so a stored lowercase
                // abbreviation comes out in capitals.
                if (!String.IsNullOrEmpty(db.DatiAzienda.Prov))
                    s = RipetiCarattere(s, ' ', 8) + "<Provincia>" + db.DatiAzienda.Prov.ToUpper() + "</Provincia>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Nazione>IT</Nazione>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</Sede>" + riga;

                //***** DATI REA *****
                if (!String.IsNullOrWhiteSpace(db.DatiAzienda.ProvUfficioREA) && !String.IsNullOrWhiteSpace(db.DatiAzienda.REA) && db.DatiAzienda.SocioUnico != 2 && db.DatiAzienda.StatoLiquidazione != 2)
                {
                    // IscrizioneREA is built only when ProvUfficioREA and REA are both non-blank
                    // and neither SocioUnico nor StatoLiquidazione equals 2. If any of these
                    // fails, the whole block is dropped.
                    s = RipetiCarattere(s, ' ', 6) + "<IscrizioneREA>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Ufficio>" + db.DatiAzienda.ProvUfficioREA + "</Ufficio>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<NumeroREA>" + db.DatiAzienda.REA + "</NumeroREA>" + riga;
                    // CapitaleSociale is left out when it is exactly zero.
                    if (db.DatiAzienda.CapitaleSociale != 0)
                        s = RipetiCarattere(s, ' ', 8) + "<CapitaleSociale>" + FormattaNumero(db.DatiAzienda.CapitaleSociale) + "</CapitaleSociale>" + riga;
                    if (db.DatiAzienda.SocioUnico != 2)
                    {
                        // SocioUnico 0 maps to SM. Any other value that reaches this point (it
                        // cannot be 2, because of the outer condition) maps to SU.
                        s = RipetiCarattere(s, ' ', 8) + "<SocioUnico>";
                        if (db.DatiAzienda.SocioUnico == 0)
                            s = s + "SM</SocioUnico>" + riga;
                        else
                            s = s + "SU</SocioUnico>" + riga;
                    }
                    if (db.DatiAzienda.StatoLiquidazione != 2)
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<StatoLiquidazione>";
                        // StatoLiquidazione 0 maps to LN. Any other value that reaches this point
                        // maps to LS.
                        if (db.DatiAzienda.StatoLiquidazione == 0)
                            s = s + "LN</StatoLiquidazione>" + riga;
                        else
                            s = s + "LS</StatoLiquidazione>" + riga;
                    }
                    s = RipetiCarattere(s, ' ', 6) + "</IscrizioneREA>" + riga;
                }
                //***** FINE DATI REA **********

                //***** RECAPITI DEL FORNITORE *****                                            
                if (!String.IsNullOrWhiteSpace(db.DatiAzienda.NumeroTelefono) || !String.IsNullOrWhiteSpace(db.DatiAzienda.NumeroFax) || !String.IsNullOrWhiteSpace(db.DatiAzienda.Email))
                {
                    // Contatti is opened only when phone, fax or email is non-blank. Each child is
                    // tested again, so only the filled values appear inside.
                    s = RipetiCarattere(s, ' ', 6) + "<Contatti>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.DatiAzienda.NumeroTelefono))
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<Telefono>";
                        // Phone and fax both go through FormattaTelefono with the same second
                        // argument, 12.
                        string telefono = FormattaTelefono(db.DatiAzienda.NumeroTelefono, 12);
                        s = s + telefono + "</Telefono>" + riga;
                    }
                    if (!String.IsNullOrWhiteSpace(db.DatiAzienda.NumeroFax))
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<Fax>";
                        string telefono = FormattaTelefono(db.DatiAzienda.NumeroFax, 12);
                        s = s + telefono + "</Fax>" + riga;
                    }
                    if (!String.IsNullOrWhiteSpace(db.DatiAzienda.Email))
                        s = RipetiCarattere(s, ' ', 8) + "<Email>" + db.DatiAzienda.Email + "</Email>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "</Contatti>" + riga;
                }
                //***** FINE DEI RECAPITI DEL FORNITORE *************
            }
            else     //solo dati aggiuntivi
            {
                // Seller address in the swapped case, taken from the document's party. Street and
                // house number are joined with a space and trimmed before escaping, so an empty
                // NumCivico leaves no trailing space.
                s = RipetiCarattere(s, ' ', 6) + "<Sede>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Indirizzo>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape((db.Indirizzo + " " + db.NumCivico).Trim(), 60), " ") + "</Indirizzo>" + riga;
                // The comparison is exact and case-sensitive. Only ISONazione equal to IT keeps
                // the stored CAP; any other value, lowercase it included, gets the literal 00000.
                if (db.ISONazione == "IT")
                    s = RipetiCarattere(s, ' ', 8) + "<CAP>" + db.CAP + "</CAP>" + riga;
                else
                    s = RipetiCarattere(s, ' ', 8) + "<CAP>00000</CAP>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Comune>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Località, 60), " ") + "</Comune>" + riga;
                if (!String.IsNullOrEmpty(db.Provincia))
                    s = RipetiCarattere(s, ' ', 8) + "<Provincia>" + db.Provincia.ToUpper() + "</Provincia>" + riga;
                // Nazione is the party's ISONazione as stored, not upper-cased. The foreign
                // buyer's IdPaese further down, by contrast, is upper-cased.
                s = RipetiCarattere(s, ' ', 8) + "<Nazione>" + db.ISONazione + "</Nazione>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</Sede>" + riga;
                //***** FINE DELLA SEDE ****
            }

            //TAG AGGIUNTIVO PRESENTE LO STESSO IN 1.2.1
            if (!String.IsNullOrEmpty(db.RiferimentiAmministrazione))
                s = RipetiCarattere(s, ' ', 6) + "<RiferimentoAmministrazione>" + XMLEscape(db.RiferimentiAmministrazione, 20) + "</RiferimentoAmministrazione>" + riga;

            s = RipetiCarattere(s, ' ', 4) + "</CedentePrestatore>" + riga;
            //***** FINE CedentePrestatore **************************************



            //***** CessionarioCommittente ************************************
            s = RipetiCarattere(s, ' ', 4) + "<CessionarioCommittente>" + riga;
            //***** DatiAnagrafici ************
            s = RipetiCarattere(s, ' ', 6) + "<DatiAnagrafici>" + riga;
            //***** IdFiscaleIVA *****
            if (db.TipoAnag == 0)   //cliente
            {
                // For an Italian buyer, IdFiscaleIVA appears only when PartitaIVA is non-blank.
                // CodiceFiscale is added, upper-cased, when present, so a buyer can appear with a
                // fiscal code only.
                if (db.ISONazione == "IT")
                {
                    if (!String.IsNullOrWhiteSpace(db.PartitaIVA))
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<IdFiscaleIVA>" + riga;
                        s = RipetiCarattere(s, ' ', 10) + "<IdPaese>" + db.ISONazione + "</IdPaese>" + riga;
                        s = RipetiCarattere(s, ' ', 10) + "<IdCodice>" + db.PartitaIVA + "</IdCodice>" + riga;
                        s = RipetiCarattere(s, ' ', 8) + "</IdFiscaleIVA>" + riga;
                    }

                    //***** CODICE FISCALE *****
                    if (!String.IsNullOrWhiteSpace(db.CodiceFiscale))   //se il codice fiscale non e' piu obbligatorio va inserito manualmente
                        s = RipetiCarattere(s, ' ', 8) + "<CodiceFiscale>" + db.CodiceFiscale.ToUpper() + "</CodiceFiscale>" + riga;
                }
                else
                {
                    //ESTERO
                    s = RipetiCarattere(s, ' ', 8) + "<IdFiscaleIVA>" + riga;
                    // A foreign buyer always gets an IdFiscaleIVA with the upper-cased country
                    // code. IdCodice is the stored PartitaIVA, or the fixed literal in the else
                    // branch when PartitaIVA is blank.
                    s = RipetiCarattere(s, ' ', 10) + "<IdPaese>" + db.ISONazione.ToUpper() + "</IdPaese>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.PartitaIVA))
                        s = RipetiCarattere(s, ' ', 10) + "<IdCodice>" + db.PartitaIVA + "</IdCodice>" + riga;
                    else
                        s = RipetiCarattere(s, ' ', 10) + "<IdCodice>99999999999</IdCodice>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "</IdFiscaleIVA>" + riga;
                };

                //***** ANAGRAFICA *****
                s = RipetiCarattere(s, ' ', 8) + "<Anagrafica>" + riga;
                // PF chooses the name form. A company gets Denominazione from RagioneSociale and
                // Rag2, trimmed, limit 80. A private person gets Nome and Cognome, each escaped
                // with limit 60.
                if (!db.PF)  //SOCIETA
                    s = RipetiCarattere(s, ' ', 10) + "<Denominazione>" + XMLEscape((db.RagioneSociale + " " + db.Rag2).Trim(), 80) + "</Denominazione>" + riga;
                else //privato
                {
                    s = RipetiCarattere(s, ' ', 10) + "<Nome>" + XMLEscape(db.Nome, 60) + "</Nome>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<Cognome>" + XMLEscape(db.Cognome, 60) + "</Cognome>" + riga;
                }
                s = RipetiCarattere(s, ' ', 8) + "</Anagrafica>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</DatiAnagrafici>" + riga;
                //***** SEDE *****
                s = RipetiCarattere(s, ' ', 6) + "<Sede>" + riga;
                // Buyer address follows the rules of the swapped seller address: joined and
                // trimmed street, CAP 00000 outside IT, an optional upper-cased Provincia, and
                // Nazione as stored.
                s = RipetiCarattere(s, ' ', 8) + "<Indirizzo>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape((db.Indirizzo + " " + db.NumCivico).Trim(), 60), " ") + "</Indirizzo>" + riga;
                if (db.ISONazione == "IT")
                    s = RipetiCarattere(s, ' ', 8) + "<CAP>" + db.CAP + "</CAP>" + riga;
                else
                    s = RipetiCarattere(s, ' ', 8) + "<CAP>00000</CAP>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Comune>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Località, 60), " ") + "</Comune>" + riga;
                // IsNullOrWhiteSpace is used here, so a province made only of spaces is skipped.
                // Some other address blocks use IsNullOrEmpty for the same test.
                if (!String.IsNullOrWhiteSpace(db.Provincia))
                    s = RipetiCarattere(s, ' ', 8) + "<Provincia>" + db.Provincia.ToUpper() + "</Provincia>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Nazione>" + db.ISONazione + "</Nazione>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</Sede>" + riga;
                //***** FINE DELLA SEDE ********

                //STABILE ORGANIZZAZIONE
                if (!String.IsNullOrWhiteSpace(db.StabOrg_Indirizzo))
                {
                    // StabileOrganizzazione is written whenever StabOrg_Indirizzo is non-blank.
                    // Its CAP is used as stored, without the IT test applied to the main address,
                    // and Nazione is StabOrg_ISONazione as stored.
                    s = RipetiCarattere(s, ' ', 6) + "<StabileOrganizzazione>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Indirizzo>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.StabOrg_Indirizzo.Trim(), 60), " ") + "</Indirizzo>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<CAP>" + db.StabOrg_CAP + "</CAP>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Comune>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.StabOrg_Comune, 60), " ") + "</Comune>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.StabOrg_Provincia))
                        s = RipetiCarattere(s, ' ', 8) + "<Provincia>" + db.StabOrg_Provincia.ToUpper() + "</Provincia>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Nazione>" + db.StabOrg_ISONazione + "</Nazione>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "</StabileOrganizzazione>" + riga;
                }
                //FINE STABILE ORGANIZZAZIONE


                //RAPPRESENTANTE FISCALE
                if (!String.IsNullOrWhiteSpace(db.RapFis_PartitaIVA))
                {
                    // RappresentanteFiscale is triggered by a non-blank RapFis_PartitaIVA, with
                    // the upper-cased RapFis_ISONazione. A non-blank Denominazione is preferred.
                    // Otherwise Nome is written if present, followed by Cognome.
                    s = RipetiCarattere(s, ' ', 6) + "<RappresentanteFiscale>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<IdFiscaleIVA>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<IdPaese>" + db.RapFis_ISONazione.ToUpper() + "</IdPaese>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<IdCodice>" + db.RapFis_PartitaIVA + "</IdCodice>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "</IdFiscaleIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.RapFis_Denominazione))
                        s = RipetiCarattere(s, ' ', 8) + "<Denominazione>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.RapFis_Denominazione, 80), " ") + "</Denominazione>" + riga;
                    else
                    {
                        if (!String.IsNullOrWhiteSpace(db.RapFis_Nome))
                            s = RipetiCarattere(s, ' ', 8) + "<Nome>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.RapFis_Nome, 60), " ") + "</Nome>" + riga;
                        s = RipetiCarattere(s, ' ', 8) + "<Cognome>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.RapFis_Cognome, 60), " ") + "</Cognome>" + riga;
                    }
                    s = RipetiCarattere(s, ' ', 6) + "</RappresentanteFiscale>" + riga;
                }
                //FINE RAPPRESENTANTE FISCALE

                s = RipetiCarattere(s, ' ', 4) + "</CessionarioCommittente>" + riga;

            }
            else     //sede e/o dati aggiuntivi
            {
                // With the roles swapped, the company is the buyer. IdFiscaleIVA is IT with the
                // company's PartitaIva, and its CodiceFiscale is upper-cased when non-blank.
                s = RipetiCarattere(s, ' ', 8) + "<IdFiscaleIVA>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<IdPaese>IT</IdPaese>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<IdCodice>" + db.DatiAzienda.PartitaIva + "</IdCodice>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</IdFiscaleIVA>" + riga;
                //***** CODICE FISCALE *****
                if (!String.IsNullOrWhiteSpace(db.DatiAzienda.CodiceFiscale))
                    s = RipetiCarattere(s, ' ', 8) + "<CodiceFiscale>" + db.DatiAzienda.CodiceFiscale.ToUpper() + "</CodiceFiscale>" + riga;
                //***** ANAGRAFICA *****
                s = RipetiCarattere(s, ' ', 8) + "<Anagrafica>" + riga;
                // Uses RagioneSociale2 of the company, as the seller branch does.
                s = RipetiCarattere(s, ' ', 10) + "<Denominazione>" + XMLEscape((db.DatiAzienda.RagioneSociale + " " + db.DatiAzienda.RagioneSociale2).Trim(), 80) + "</Denominazione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</Anagrafica>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</DatiAnagrafici>" + riga;
                //***** SEDE *****
                s = RipetiCarattere(s, ' ', 6) + "<Sede>" + riga;
                // The company's address uses Indirizzo alone, with no house number joined. CAP is
                // as stored and Nazione is the literal IT, the same as in the seller block.
                s = RipetiCarattere(s, ' ', 8) + "<Indirizzo>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.DatiAzienda.Indirizzo, 60), " ") + "</Indirizzo>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<CAP>" + db.DatiAzienda.CAP + "</CAP>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Comune>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.DatiAzienda.Località, 60), " ") + "</Comune>" + riga;
                if (!String.IsNullOrEmpty(db.DatiAzienda.Prov))
                    s = RipetiCarattere(s, ' ', 8) + "<Provincia>" + db.DatiAzienda.Prov.ToUpper() + "</Provincia>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Nazione>IT</Nazione>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</Sede>" + riga;
                //***** FINE DELLA SEDE ********
                s = RipetiCarattere(s, ' ', 4) + "</CessionarioCommittente>" + riga;
            }
            // SoggettoEmittente CC is added only when TipoAnag is 1. It is placed after
            // CessionarioCommittente has closed and before the header closes.
            if (db.TipoAnag == 1)
                s = RipetiCarattere(s, ' ', 4) + "<SoggettoEmittente>CC</SoggettoEmittente>" + riga;
            //***** FINE CessionarioCommittente ********************************

            s = RipetiCarattere(s, ' ', 2) + "</FatturaElettronicaHeader>" + riga;
            //***** FINE FatturaElettronicaHeader *******************************











            //***** FatturaElettronicaBody **************************************
            s = RipetiCarattere(s, ' ', 2) + "<FatturaElettronicaBody>" + riga;
            //***** DATI GENERALI ***********************************************
            s = RipetiCarattere(s, ' ', 4) + "<DatiGenerali>" + riga;
            //***** DATI GENERALI DEL DOCUMENTO *****
            s = RipetiCarattere(s, ' ', 6) + "<DatiGeneraliDocumento>" + riga;
            // TipoDocPA and Divisa are copied unchanged. Data uses yyyy-MM-dd, the format used for
            // every date written in this document.
            s = RipetiCarattere(s, ' ', 8) + "<TipoDocumento>" + db.TipoDocPA + "</TipoDocumento>" + riga;
            s = RipetiCarattere(s, ' ', 8) + "<Divisa>" + db.Divisa + "</Divisa>" + riga;
            s = RipetiCarattere(s, ' ', 8) + "<Data>" + db.DataDoc.ToString("yyyy-MM-dd") + "</Data>" + riga;
            // The number is NDoc followed by Suffisso; in the swapped case, RegistroIva and a
            // slash go in front. With NDoc 15, Suffisso A and RegistroIva 2, this gives 15A for a
            // customer document and 2/15A otherwise.
            if (db.TipoAnag == 0)    //cliente
                s = RipetiCarattere(s, ' ', 8) + "<Numero>" + db.NDoc.ToString() + db.Suffisso + "</Numero>" + riga;
            else //dati aggiuntivi o sede
                s = RipetiCarattere(s, ' ', 8) + "<Numero>" + db.RegistroIva + "/" + db.NDoc.ToString() + db.Suffisso + "</Numero>" + riga;

            //DatiRitenuta
            if (db.RitAccontoImporto != 0)
            {
                // The withholding type depends on the company: RT01 when DatiAzienda.PFisica is
                // true, RT02 otherwise. The block is written for any nonzero RitAccontoImporto,
                // negative amounts included.
                s = RipetiCarattere(s, ' ', 8) + "<DatiRitenuta>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<TipoRitenuta>";
                if (db.DatiAzienda.PFisica) //PF
                    s += "RT01" + "</TipoRitenuta>" + riga;
                else
                    s += "RT02" + "</TipoRitenuta>" + riga;

                s = RipetiCarattere(s, ' ', 10) + "<ImportoRitenuta>" + FormattaNumero(db.RitAccontoImporto) + "</ImportoRitenuta>" + riga;
                // RitAccontoPerc is stored as a fraction and multiplied by 100 for the rate, so
                // 0.2 becomes 20. CausalePagamento comes from the company's
                // CausalePagamentoRitAcc.
                s = RipetiCarattere(s, ' ', 10) + "<AliquotaRitenuta>" + FormattaNumero(100 * db.RitAccontoPerc) + "</AliquotaRitenuta>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<CausalePagamento>" + db.DatiAzienda.CausalePagamentoRitAcc + "</CausalePagamento>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</DatiRitenuta>" + riga;
            }

            //enasarco nell'altro verso
            if (db.EnasarcoImp > 0)
            {
                // The Enasarco withholding is written only for a strictly positive EnasarcoImp,
                // unlike the generic withholding above. Type RT04 and causale ZO are literals, and
                // EnasarcoPerc is scaled by 100 in the same way.
                s = RipetiCarattere(s, ' ', 8) + "<DatiRitenuta>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<TipoRitenuta>RT04</TipoRitenuta>" + riga;      //ritenuta enasarco
                s = RipetiCarattere(s, ' ', 10) + "<ImportoRitenuta>" + FormattaNumero(db.EnasarcoImp) + "</ImportoRitenuta>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<AliquotaRitenuta>" + FormattaNumero(100 * db.EnasarcoPerc) + "</AliquotaRitenuta>" + riga; //da percentuale si torna ad aliquota moltiplicando x 100
                s = RipetiCarattere(s, ' ', 10) + "<CausalePagamento>ZO</CausalePagamento>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</DatiRitenuta>" + riga;
            }

            // DatiBollo needs a nonzero taxable amount at or above the threshold. The amount
            // written is Sp_Bolli_ImportoPredefinito, not Sp_Bolli. With a threshold of 80, a
            // taxable amount of 100 gives the element and 50 does not.
            if (db.Sp_Bolli_ImponibileSoggetto != 0 && db.Sp_Bolli_ImponibileSoggetto >= db.Sp_Bolli_ImponibileSogliaApplicazione)
            {
                s = RipetiCarattere(s, ' ', 8) + "<DatiBollo>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<BolloVirtuale>SI</BolloVirtuale>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<ImportoBollo>" + FormattaNumero(db.Sp_Bolli_ImportoPredefinito) + "</ImportoBollo>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</DatiBollo>" + riga;
            }

            //DatiCassaPrevidenziale
            if (db.DatiCassaPrevidenziale != null)
            {
                for (int i = 0; i < db.DatiCassaPrevidenziale.Count(); i++)
                {
                    s = RipetiCarattere(s, ' ', 8) + "<DatiCassaPrevidenziale>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<TipoCassa>" + db.DatiCassaPrevidenziale[i].Testo1 + "</TipoCassa>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<AlCassa>" + FormattaNumero(Convert.ToDouble(db.DatiCassaPrevidenziale[i].Testo2)) + "</AlCassa>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<ImportoContributoCassa>" + FormattaNumero(db.DatiCassaPrevidenziale[i].Double1) + "</ImportoContributoCassa>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<ImponibileCassa>" + FormattaNumero(db.DatiCassaPrevidenziale[i].Double2) + "</ImponibileCassa>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<AliquotaIVA>" + FormattaNumero(db.DatiCassaPrevidenziale[i].Double3 * 100) + "</AliquotaIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.DatiCassaPrevidenziale[i].Testo3))
                        s = RipetiCarattere(s, ' ', 10) + "<Natura>" + db.DatiCassaPrevidenziale[i].Testo3 + "</Natura>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "</DatiCassaPrevidenziale>" + riga;
                }
            }

            //ScontoMaggiorazioneFE
            if (db.ScontoMaggiorazioneFE != 0)
            {
                // The sign of ScontoMaggiorazioneFE selects the type: positive gives SC, negative
                // gives MG. The absolute value is written, so -12.5 gives MG with 12.5.
                s = RipetiCarattere(s, ' ', 8) + "<ScontoMaggiorazione>" + riga;
                if (db.ScontoMaggiorazioneFE > 0)
                    s = RipetiCarattere(s, ' ', 10) + "<Tipo>SC</Tipo>" + riga;
                else
                    s = RipetiCarattere(s, ' ', 10) + "<Tipo>MG</Tipo>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<Importo>" + FormattaNumero(Math.Abs(db.ScontoMaggiorazioneFE)) + "</Importo>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</ScontoMaggiorazione>" + riga;
            }

            // ImportoTotaleDocumento is Totdoc as stored. Nothing in this method recomputes it
            // from the lines or the summary.
            s = RipetiCarattere(s, ' ', 8) + "<ImportoTotaleDocumento>" + FormattaNumero(db.Totdoc) + "</ImportoTotaleDocumento>" + riga;
            if (db.Dichiarazioni_Intento != null)
            {
                // Causale elements come out in a fixed order: every declaration-of-intent text,
                // then CausVendita, then every CausaleFE entry. Each is escaped with limit 200 and
                // occupies its own element.
                for (int i = 0; i < db.Dichiarazioni_Intento.Count(); i++)
                    s = RipetiCarattere(s, ' ', 8) + "<Causale>" + XMLEscape(db.Dichiarazioni_Intento[i].Testo1, 200) + "</Causale>" + riga;
            }
            if (!String.IsNullOrEmpty(db.CausVendita))
                s = RipetiCarattere(s, ' ', 8) + "<Causale>" + XMLEscape(db.CausVendita, 200) + "</Causale>" + riga;
            if (db.CausaleFE != null)
            {
                for (int i = 0; i < db.CausaleFE.Count(); i++)
                    s = RipetiCarattere(s, ' ', 8) + "<Causale>" + XMLEscape(db.CausaleFE[i].Testo1, 200) + "</Causale>" + riga;
            }
            s = RipetiCarattere(s, ' ', 6) + "</DatiGeneraliDocumento>" + riga;
            //***** FINE DATI GENERALI DEL DOCUMENTO ********************************

            //***** DATI DETTAGLIO NUMERO LINEA *****
            contaNrigaR = 0;

            //CALCOLO NRIGA IN FUNZIONE DATI AGGIUNTIVI CHE AGGIUNGONO SEMPRE COMUNQUE UNGRUPPO (CAUSALE, RIAC, CONAI, SCONTITESTATA)
            for (int i = 0; i < db.RigheDoc.Count(); i++)
            {
                // Counting rule shared with every later pass: a row counts only if its description
                // is non-blank and its Codart is blank or does not start with %FE%TC. Example:
                // rows A (with CONAI), B (plain) and C (CausRiga R) get NRigaR 1, 3 and 4. Number
                // 2 is A's CONAI line and 5 is C's storno line.
                if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].Descrizione))
                {
                    if (String.IsNullOrWhiteSpace(db.RigheDoc[i].Codart) || !db.RigheDoc[i].Codart.StartsWith("%FE%TC"))  //anticipo fattura da acconto fattura
                    {
                        // NRigaR is written back into the input row, so the caller's RigheDoc is
                        // changed. Rows that do not count keep whatever NRigaR they had. The three
                        // increments below must stay in step with the CONAI, RAEE and storno
                        // branches of the detail loop, including the NSerie exclusion for RAEE.
                        db.RigheDoc[i].NRigaR = ++contaNrigaR;
                        //conai
                        if (db.RigheDoc[i].Conai_Totale != 0)
                            contaNrigaR++;
                        //dati raee
                        if (db.DatiAzienda.NSerie != "00001110")
                            if (db.RigheDoc[i].Imp_RAEE != 0)
                                contaNrigaR++;
                        //storni quando rr o ii
                        if (db.RigheDoc[i].CausRiga == "R" | db.RigheDoc[i].CausRiga == "I") contaNrigaR++;
                    }
                }
            }

            //DATI AGGIUNTIVI TESTATA
            s = InserisciDatiAggiuntivi(0, s, db);

            //***** DATI ORDINE ACQUISTO *****
            if (db.TipoSoggettoPA != TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione)
            {
                // Order references are skipped entirely for PA subjects. A counted row with
                // VsOrdineNumero gets one DatiOrdineAcquisto for its own line, plus one for each
                // CONAI, RAEE or storno line it generates. All of them repeat the same order
                // number, date and NumItem.
                for (int i = 0; i < db.RigheDoc.Count(); i++)
                {
                    if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].Descrizione))
                    {
                        if (String.IsNullOrWhiteSpace(db.RigheDoc[i].Codart) || !db.RigheDoc[i].Codart.StartsWith("%FE%TC"))  //anticipo fattura da acconto fattura
                        {
                            if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].VsOrdineNumero))
                            {
                                // contaNrigaR is reloaded from the row's NRigaR and stepped in the
                                // numbering pass's order. In the earlier example, row A yields
                                // references 1 and 2, and row C yields 4 and 5.
                                contaNrigaR = db.RigheDoc[i].NRigaR;
                                s = RipetiCarattere(s, ' ', 6) + "<DatiOrdineAcquisto>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + contaNrigaR.ToString() + "</RiferimentoNumeroLinea>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<IdDocumento>" + db.RigheDoc[i].VsOrdineNumero + "</IdDocumento>" + riga;
                                // The order Data element is omitted when VsOrdineData is
                                // DateTime.MinValue, which serves as the unset value here and for
                                // the other optional dates.
                                if (db.RigheDoc[i].VsOrdineData > DateTime.MinValue)
                                    s = RipetiCarattere(s, ' ', 8) + "<Data>" + db.RigheDoc[i].VsOrdineData.ToString("yyyy-MM-dd") + "</Data>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<NumItem>" + db.RigheDoc[i].NRigaOrdine.ToString() + "</NumItem>" + riga;
                                s = RipetiCarattere(s, ' ', 6) + "</DatiOrdineAcquisto>" + riga;

                                //conai
                                if (db.RigheDoc[i].Conai_Totale != 0)
                                {
                                    contaNrigaR++;
                                    s = RipetiCarattere(s, ' ', 6) + "<DatiOrdineAcquisto>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + contaNrigaR.ToString() + "</RiferimentoNumeroLinea>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "<IdDocumento>" + db.RigheDoc[i].VsOrdineNumero + "</IdDocumento>" + riga;
                                    if (db.RigheDoc[i].VsOrdineData > DateTime.MinValue)
                                        s = RipetiCarattere(s, ' ', 8) + "<Data>" + db.RigheDoc[i].VsOrdineData.ToString("yyyy-MM-dd") + "</Data>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "<NumItem>" + db.RigheDoc[i].NRigaOrdine.ToString() + "</NumItem>" + riga;
                                    s = RipetiCarattere(s, ' ', 6) + "</DatiOrdineAcquisto>" + riga;
                                }

                                //raee
                                if (db.DatiAzienda.NSerie != "00001110")
                                    if (db.RigheDoc[i].Imp_RAEE != 0)
                                    {
                                        contaNrigaR++;
                                        s = RipetiCarattere(s, ' ', 6) + "<DatiOrdineAcquisto>" + riga;
                                        s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + contaNrigaR.ToString() + "</RiferimentoNumeroLinea>" + riga;
                                        s = RipetiCarattere(s, ' ', 8) + "<IdDocumento>" + db.RigheDoc[i].VsOrdineNumero + "</IdDocumento>" + riga;
                                        if (db.RigheDoc[i].VsOrdineData > DateTime.MinValue)
                                            s = RipetiCarattere(s, ' ', 8) + "<Data>" + db.RigheDoc[i].VsOrdineData.ToString("yyyy-MM-dd") + "</Data>" + riga;
                                        s = RipetiCarattere(s, ' ', 8) + "<NumItem>" + db.RigheDoc[i].NRigaOrdine.ToString() + "</NumItem>" + riga;
                                        s = RipetiCarattere(s, ' ', 6) + "</DatiOrdineAcquisto>" + riga;
                                    }

                                //storni quando rr o ii
                                if (db.RigheDoc[i].CausRiga == "R" | db.RigheDoc[i].CausRiga == "I")
                                {
                                    contaNrigaR++;
                                    s = RipetiCarattere(s, ' ', 6) + "<DatiOrdineAcquisto>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + contaNrigaR.ToString() + "</RiferimentoNumeroLinea>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "<IdDocumento>" + db.RigheDoc[i].VsOrdineNumero + "</IdDocumento>" + riga;
                                    if (db.RigheDoc[i].VsOrdineData > DateTime.MinValue)
                                        s = RipetiCarattere(s, ' ', 8) + "<Data>" + db.RigheDoc[i].VsOrdineData.ToString("yyyy-MM-dd") + "</Data>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "<NumItem>" + db.RigheDoc[i].NRigaOrdine.ToString() + "</NumItem>" + riga;
                                    s = RipetiCarattere(s, ' ', 6) + "</DatiOrdineAcquisto>" + riga;
                                }
                            }

                        }
                    }
                }
            }


            //DATI CONTRATTO
            s = InserisciDatiAggiuntivi(1, s, db);
            //***** FINE dati ordine acquisto ***** 


            //***** DATI CONVENZIONE PROTOCOLLO *****                  
            s = InserisciDatiAggiuntivi(2, s, db); //protocollo
            //***** DATI COMMESSE E CUP *****
            s = InserisciDatiAggiuntivi(3, s, db); //cup
            //***** DATI CIG *****
            s = InserisciDatiAggiuntivi(4, s, db); //cig

            //***** FINE DATI ALTRI DOCUMENTI *****

            //DATI DDT
            s = InserisciDatiAggiuntivi(6, s, db);
            // Delivery notes come from one of two sources. If ElencoDatiAggiuntivi contains at
            // least one Tipo 5 entry, those entries are used; otherwise the NDdt values on the
            // rows are used. A null ElencoDatiAggiuntivi falls through to the rows.
            if (db.ElencoDatiAggiuntivi != null ? db.ElencoDatiAggiuntivi.Where(a => a.Tipo == 5).Count() > 0 : false)
            {
                List<DatiAggiuntivi> reg_ddt_list;
                reg_ddt_list = db.ElencoDatiAggiuntivi.Where(a => a.Tipo == 5).ToList();
                for (int i = 0; i < reg_ddt_list.Count(); i++)
                {
                    // A DatiDDT element is written only for an entry with a document number, and is
                    // opened and closed inside the Ndocumento branch.
                    if (!String.IsNullOrWhiteSpace(reg_ddt_list[i].Ndocumento))
                    {
                        s = RipetiCarattere(s, ' ', 6) + "<DatiDDT>" + riga;
                        s = RipetiCarattere(s, ' ', 8) + "<NumeroDDT>" + XMLEscape(reg_ddt_list[i].Ndocumento, 20) + "</NumeroDDT>" + riga;
                        // DataDDT is left out when the entry's DataDocumento is MinValue.
                        // NumeroDDT is escaped with limit 20.
                        if (reg_ddt_list[i].DataDocumento > DateTime.MinValue)
                            s = RipetiCarattere(s, ' ', 8) + "<DataDDT>" + reg_ddt_list[i].DataDocumento.ToString("yyyy-MM-dd") + "</DataDDT>" + riga;
                        if (!String.IsNullOrWhiteSpace(reg_ddt_list[i].RifNRiga))
                        {
                            // RifNRiga is a comma-separated list of NRiga values. Each numeric
                            // token is mapped to the NRigaR of the first row with that NRiga.
                            // TryParse accepts surrounding spaces, so 3, 5 works; a token such as
                            // 3a is skipped, and a number that matches no row writes nothing.
                            string[] rifRighe = reg_ddt_list[i].RifNRiga.Split(',');
                            for (int r = 0; r < rifRighe.Count(); r++)
                            {
                                if (int.TryParse(rifRighe[r], out n))
                                {
                                    var righe = db.RigheDoc.Where(x => x.NRiga == Convert.ToInt32(rifRighe[r])).ToList();
                                    if (righe.Count > 0)
                                        s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + righe[0].NRigaR + "</RiferimentoNumeroLinea>" + riga;
                                }

                            }
                        }
                        s = RipetiCarattere(s, ' ', 6) + "</DatiDDT>" + riga;
                    }

                }
            }
            else
            {
                //DATI DDT
                var ddt_list = db.RigheDoc.Where(a => !String.IsNullOrEmpty(a.NDdt)).GroupBy(a => a.NDdt).OrderBy(a => a.Key).Select(g => new
                {
                    NDdt = g.Key,
                    TipoDDT = g.First().TipoDDT,
                    IdDDT = g.First().IdDDT,
                    DataDDT = g.First().DataDDT
                }
                ).ToList();

                // Rows with a non-empty NDdt are grouped by that value and ordered by key as
                // strings, so 10 sorts before 9. TipoDDT, IdDDT and DataDDT are taken from the
                // first row of each group.
                foreach (var reg in ddt_list)
                {
                    // Groups whose TipoDDT starts with BI produce no DatiDDT at all.
                    if (!reg.TipoDDT.StartsWith("BI"))
                    {
                        s = RipetiCarattere(s, ' ', 6) + "<DatiDDT>" + riga;
                        s = RipetiCarattere(s, ' ', 8) + "<NumeroDDT>" + reg.NDdt + "</NumeroDDT>" + riga;
                        s = RipetiCarattere(s, ' ', 8) + "<DataDDT>" + reg.DataDDT.ToString("yyyy-MM-dd") + "</DataDDT>" + riga;
                        // Line references are listed only when there is more than one group, and
                        // the count includes the BI groups skipped above. With a single delivery
                        // note, its DatiDDT carries no RiferimentoNumeroLinea.
                        if (ddt_list.Count() > 1)
                        {
                            // Rows are filtered with the numbering pass's counting rule. For each
                            // one, the row number is referenced first, then its CONAI, RAEE and
                            // storno numbers, in the same order as they were reserved.
                            foreach (var regr in db.RigheDoc.Where(x => x.NDdt == reg.NDdt && !String.IsNullOrWhiteSpace(x.Descrizione) && (String.IsNullOrWhiteSpace(x.Codart) || !x.Codart.StartsWith("%FE%TC"))).ToList())
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + regr.NRigaR + "</RiferimentoNumeroLinea>" + riga;
                                contaNrigaR = regr.NRigaR;
                                //conai
                                if (regr.Conai_Totale != 0)
                                {
                                    ++contaNrigaR;
                                    s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + contaNrigaR.ToString() + "</RiferimentoNumeroLinea>" + riga;
                                }
                                //dati raee
                                if (db.DatiAzienda.NSerie != "00001110")
                                {
                                    if (regr.Imp_RAEE != 0)
                                    {
                                        ++contaNrigaR;
                                        s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + contaNrigaR.ToString() + "</RiferimentoNumeroLinea>" + riga;
                                    }
                                }
                                //storni quando rr o ii
                                if (regr.CausRiga == "R" | regr.CausRiga == "I")
                                {
                                    ++contaNrigaR;
                                    s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNumeroLinea>" + contaNrigaR.ToString() + "</RiferimentoNumeroLinea>" + riga;
                                }
                            }
                        }
                        s = RipetiCarattere(s, ' ', 6) + "</DatiDDT>" + riga;
                    }
                }
            }

            //DATI TRASPORTO
            if (db.TipoFattura == 2)  //ACCOMPAGNATORIA
            {
                // DatiTrasporto is built only when TipoFattura is 2. No other value of TipoFattura
                // produces any transport data.
                s = RipetiCarattere(s, ' ', 6) + "<DatiTrasporto>" + riga;
                //DATI VETTORE
                if (!String.IsNullOrWhiteSpace(db.RagSocVettore))
                {
                    // The carrier block is keyed on a non-blank RagSocVettore. Vett_ISO and
                    // PIvaVettore are written as stored, the fiscal code is upper-cased when
                    // present, and the name has limit 80.
                    s = RipetiCarattere(s, ' ', 8) + "<DatiAnagraficiVettore>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<IdFiscaleIVA>" + riga;
                    s = RipetiCarattere(s, ' ', 12) + "<IdPaese>" + db.Vett_ISO + "</IdPaese>" + riga;
                    s = RipetiCarattere(s, ' ', 12) + "<IdCodice>" + db.PIvaVettore + "</IdCodice>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "</IdFiscaleIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.CodFiscVettore))
                    {
                        s = RipetiCarattere(s, ' ', 10) + "<CodiceFiscale>" + db.CodFiscVettore.ToUpper() + "</CodiceFiscale>" + riga;
                    }
                    s = RipetiCarattere(s, ' ', 10) + "<Anagrafica>" + riga;
                    s = RipetiCarattere(s, ' ', 12) + "<Denominazione>" + XMLEscape(db.RagSocVettore, 80) + "</Denominazione>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "</Anagrafica>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "</DatiAnagraficiVettore>" + riga;
                }
                // DATI CAUSALETRASPORTO
                if (!String.IsNullOrWhiteSpace(db.CausVendita))
                    s = RipetiCarattere(s, ' ', 8) + "<CausaleTrasporto>" + XMLEscape(db.CausVendita, 100) + "</CausaleTrasporto>" + riga;
                //DATI NUMEROCOLLI
                if (db.Ncolli != 0)
                    s = RipetiCarattere(s, ' ', 8) + "<NumeroColli>" + db.Ncolli + "</NumeroColli>" + riga;
                //DATI ASPETTOESTERIORE
                if (!String.IsNullOrWhiteSpace(db.Aspetto))
                    s = RipetiCarattere(s, ' ', 8) + "<Descrizione>" + db.Aspetto + "</Descrizione>" + riga;
                //DATI PESOLORDO E NETTO 
                if (db.PesoTotale != 0 || db.PesoNetto != 0)
                {
                    // One unit covers both weights. If either one exceeds 9999.99, both are
                    // divided by 1000 and rounded to two places away from zero under t. Example:
                    // gross 12345.678 and net 800 give t with 12.35 and 0.8. A zero weight is
                    // omitted in either unit.
                    if (db.PesoNetto > 9999.99 || db.PesoTotale > 9999.99)
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<UnitaMisuraPeso>t</UnitaMisuraPeso>" + riga;
                        if (db.PesoTotale != 0)
                            s = RipetiCarattere(s, ' ', 8) + "<PesoLordo>" + FormattaNumero(Math.Round((db.PesoTotale / 1000), 2, MidpointRounding.AwayFromZero)) + "</PesoLordo>" + riga;
                        if (db.PesoNetto != 0)
                            s = RipetiCarattere(s, ' ', 8) + "<PesoNetto>" + FormattaNumero(Math.Round((db.PesoNetto / 1000), 2, MidpointRounding.AwayFromZero)) + "</PesoNetto>" + riga;
                    }
                    else
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<UnitaMisuraPeso>kg</UnitaMisuraPeso>" + riga;
                        if (db.PesoTotale != 0)
                            s = RipetiCarattere(s, ' ', 8) + "<PesoLordo>" + FormattaNumero(Math.Round((db.PesoTotale), 2, MidpointRounding.AwayFromZero)) + "</PesoLordo>" + riga;
                        if (db.PesoNetto != 0)
                            s = RipetiCarattere(s, ' ', 8) + "<PesoNetto>" + FormattaNumero(Math.Round((db.PesoNetto), 2, MidpointRounding.AwayFromZero)) + "</PesoNetto>" + riga;
                    }
                }
                //INDIRIZZO RESA
                if (!String.IsNullOrWhiteSpace(db.Sped_RS))
                {
                    // IndirizzoResa is triggered by a non-blank Sped_RS, although Sped_RS itself
                    // is not written. The block uses Sped_Ind, an optional Sped_NumCivico with
                    // limit 8, and the same IT-only CAP rule as the other addresses.
                    s = RipetiCarattere(s, ' ', 8) + "<IndirizzoResa>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<Indirizzo>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Sped_Ind, 60), " ") + "</Indirizzo>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.Sped_NumCivico))
                        s = RipetiCarattere(s, ' ', 10) + "<NumeroCivico>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Sped_NumCivico, 8), " ") + "</NumeroCivico>" + riga;
                    if (db.Sped_ISONazione == "IT")
                        s = RipetiCarattere(s, ' ', 10) + "<CAP>" + db.Sped_CAP + "</CAP>" + riga;
                    else
                        s = RipetiCarattere(s, ' ', 10) + "<CAP>00000</CAP>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<Comune>" + sUtil.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Sped_Località, 60), " ") + "</Comune>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.Sped_Pr))
                        s = RipetiCarattere(s, ' ', 10) + "<Provincia>" + db.Sped_Pr.ToUpper() + "</Provincia>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<Nazione>" + db.Sped_ISONazione + "</Nazione>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "</IndirizzoResa>" + riga;
                }
                s = RipetiCarattere(s, ' ', 6) + "</DatiTrasporto>" + riga;
            }

            s = RipetiCarattere(s, ' ', 4) + "</DatiGenerali>" + riga;
            //***** FINE DATI GENERALI ******************************************


            //***** DATI BENI E SERVIZI *****************************************
            s = RipetiCarattere(s, ' ', 4) + "<DatiBeniServizi>" + riga;

            //***** DATI DETTAGLIO LINEE *****
            contaNrigaR = 0;
            // Detail pass with the same counting rule as the numbering pass. Each counted row
            // yields its own DettaglioLinee, followed, when they apply, by CONAI, RAEE and storno
            // lines numbered consecutively from its NRigaR.
            for (int i = 0; i < db.RigheDoc.Count(); i++)
            {
                if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].Descrizione))
                {
                    if (String.IsNullOrWhiteSpace(db.RigheDoc[i].Codart) || !db.RigheDoc[i].Codart.StartsWith("%FE%TC"))  //anticipo fattura da acconto fattura
                    {
                        // Reloading from NRigaR keeps the line numbers identical to those already
                        // used in the order and delivery-note references written above.
                        contaNrigaR = db.RigheDoc[i].NRigaR;
                        s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                        s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                        // CausRiga S or O marks a free-goods row. It gets TipoCessionePrestazione
                        // AB and a 100 percent SC discount further down, instead of the row's own
                        // discount fields.
                        if (db.RigheDoc[i].CausRiga == "S" || db.RigheDoc[i].CausRiga == "O")         //scontm% SCONTO MERCE
                            s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AB</TipoCessionePrestazione>" + riga;



                        //codice articolo
                        if (db.RigheDoc[i].CodiciArticolo != null)
                        {
                            // Each article code becomes its own CodiceArticolo. CodiceTipo is
                            // optional. The value goes through ReplaceNonBasicLatinAndSupplement
                            // with an empty replacement, unlike descriptions, which use a space,
                            // and is then escaped with limit 35.
                            for (int j = 0; j < db.RigheDoc[i].CodiciArticolo.Count(); j++)
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<CodiceArticolo>" + riga;
                                if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].CodiciArticolo[j].Testo1))
                                    s = RipetiCarattere(s, ' ', 10) + "<CodiceTipo>" + db.RigheDoc[i].CodiciArticolo[j].Testo1 + "</CodiceTipo>" + riga;
                                s = RipetiCarattere(s, ' ', 10) + "<CodiceValore>" + XMLEscape(sUtil.ReplaceNonBasicLatinAndSupplement(db.RigheDoc[i].CodiciArticolo[j].Testo2, ""), 35) + "</CodiceValore>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "</CodiceArticolo>" + riga;
                            }
                        }
                        //fine codice articolo
                        s = RipetiCarattere(s, ' ', 8) + "<Descrizione>" + XMLEscape(sUtil.ReplaceNonBasicLatinAndSupplement(db.RigheDoc[i].Descrizione, " "), 1000) + "</Descrizione>" + riga;
                        // Quantita is written for every counted row, even when it is zero. The
                        // unit of measure uses ReplaceNonBasicLatin rather than the Supplement
                        // variant used for descriptions.
                        s = RipetiCarattere(s, ' ', 8) + "<Quantita>" + FormattaNumero(db.RigheDoc[i].Quantità) + "</Quantita>" + riga;
                        if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].Um))
                            s = RipetiCarattere(s, ' ', 8) + "<UnitaMisura>" + sUtil.ReplaceNonBasicLatin(db.RigheDoc[i].Um, " ") + "</UnitaMisura>" + riga;
                        // Service period dates are written only when they are above MinValue.
                        // Start and end are tested independently, so a row can carry just one of
                        // them.
                        if (db.RigheDoc[i].DataInizioServizio > DateTime.MinValue)
                            s = RipetiCarattere(s, ' ', 8) + "<DataInizioPeriodo>" + db.RigheDoc[i].DataInizioServizio.ToString("yyyy-MM-dd") + "</DataInizioPeriodo>" + riga;
                        if (db.RigheDoc[i].DataFineServizio > DateTime.MinValue)
                            s = RipetiCarattere(s, ' ', 8) + "<DataFinePeriodo>" + db.RigheDoc[i].DataFineServizio.ToString("yyyy-MM-dd") + "</DataFinePeriodo>" + riga;
                        // PrezzoUnitario is the row's Importo as stored, before any of the
                        // discounts listed after it.
                        s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(db.RigheDoc[i].Importo) + "</PrezzoUnitario>" + riga;
                        if (db.RigheDoc[i].CausRiga == "S" || db.RigheDoc[i].CausRiga == "O")         //scontm% SCONTO MERCE
                        {
                            s = RipetiCarattere(s, ' ', 8) + "<ScontoMaggiorazione>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<Tipo>SC</Tipo>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<Percentuale>" + FormattaNumero(100) + "</Percentuale>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "</ScontoMaggiorazione>" + riga;

                        }
                        else
                        {
                            // Row discounts are written only when quantity and price are both
                            // nonzero. Each SocntoN field is a fraction: its sign selects SC or
                            // MG, and its absolute value times 100 is rounded to two places. So
                            // 0.1 gives SC 10 and -0.05 gives MG 5.
                            if (db.RigheDoc[i].Quantità != 0 && db.RigheDoc[i].Importo != 0)
                            {
                                if (db.RigheDoc[i].Sconto1 != 0)
                                {
                                    s = RipetiCarattere(s, ' ', 8) + "<ScontoMaggiorazione>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Tipo>" + ((db.RigheDoc[i].Sconto1 > 0) ? "SC" : "MG") + "</Tipo>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto1) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "</ScontoMaggiorazione>" + riga;
                                }
                                // Up to six discount steps come out in order, Sconto1 through
                                // Sconto6, each skipped on its own when zero, so a gap in the
                                // middle does not stop the later ones.
                                if (db.RigheDoc[i].Sconto2 != 0)
                                {
                                    s = RipetiCarattere(s, ' ', 8) + "<ScontoMaggiorazione>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Tipo>" + ((db.RigheDoc[i].Sconto2 > 0) ? "SC" : "MG") + "</Tipo>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto2) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "</ScontoMaggiorazione>" + riga;
                                }
                                if (db.RigheDoc[i].Sconto3 != 0)
                                {
                                    s = RipetiCarattere(s, ' ', 8) + "<ScontoMaggiorazione>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Tipo>" + ((db.RigheDoc[i].Sconto3 > 0) ? "SC" : "MG") + "</Tipo>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto3) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "</ScontoMaggiorazione>" + riga;
                                }
                                if (db.RigheDoc[i].Sconto4 != 0)
                                {
                                    s = RipetiCarattere(s, ' ', 8) + "<ScontoMaggiorazione>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Tipo>" + ((db.RigheDoc[i].Sconto4 > 0) ? "SC" : "MG") + "</Tipo>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto4) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "</ScontoMaggiorazione>" + riga;
                                }
                                if (db.RigheDoc[i].Sconto5 != 0)
                                {
                                    s = RipetiCarattere(s, ' ', 8) + "<ScontoMaggiorazione>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Tipo>" + ((db.RigheDoc[i].Sconto5 > 0) ? "SC" : "MG") + "</Tipo>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto5) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "</ScontoMaggiorazione>" + riga;
                                }
                                if (db.RigheDoc[i].Sconto6 != 0)
                                {
                                    s = RipetiCarattere(s, ' ', 8) + "<ScontoMaggiorazione>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Tipo>" + ((db.RigheDoc[i].Sconto6 > 0) ? "SC" : "MG") + "</Tipo>" + riga;
                                    s = RipetiCarattere(s, ' ', 10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto6) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + riga;
                                    s = RipetiCarattere(s, ' ', 8) + "</ScontoMaggiorazione>" + riga;
                                }
                            }
                        }
                        // PrezzoTotale is Totriga as stored. It is not recomputed from price,
                        // quantity and discounts.
                        s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(db.RigheDoc[i].Totriga) + "</PrezzoTotale>" + riga;

                        // A zero-total row uses its own rate and nature when its Codiva appears in
                        // AliquoteIvaDoc. Otherwise it takes the first entry's rate and nature, so
                        // the rate written always matches an existing VAT entry.
                        if (db.RigheDoc[i].Totriga == 0)
                        {
                            if (db.AliquoteIvaDoc.Where(ali => ali.CodIva == db.RigheDoc[i].Codiva).ToList().Count() > 0)
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.RigheDoc[i].Aliquota * 100) + "</AliquotaIVA>" + riga;
                                if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].NaturaPA))
                                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.RigheDoc[i].NaturaPA + "</Natura>" + riga;
                            }
                            else
                            {
                                // AliquoteIvaDoc[0] is read here and again in several footer
                                // lines, so these branches expect at least one VAT entry in the
                                // document.
                                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + riga;
                                if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA))
                                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + riga;
                            }
                        }
                        else
                        {
                            s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.RigheDoc[i].Aliquota * 100) + "</AliquotaIVA>" + riga;
                            // Ritenuta SI is written only for a row that is SoggettoRi, and only
                            // when the document carries a nonzero withholding amount.
                            if (db.RigheDoc[i].SoggettoRi && db.RitAccontoImporto != 0)                        //riga ritenuta
                                s = RipetiCarattere(s, ' ', 8) + "<Ritenuta>SI</Ritenuta>" + riga;
                            if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].NaturaPA))
                                s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.RigheDoc[i].NaturaPA + "</Natura>" + riga;
                        }

                        //moved in 1-2-1
                        if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].FEL_RiferimentiAmministrazione))
                            s = RipetiCarattere(s, ' ', 8) + "<RiferimentoAmministrazione>" + XMLEscape(db.RigheDoc[i].FEL_RiferimentiAmministrazione, 20) + "</RiferimentoAmministrazione>" + riga;


                        //dati aggiuntivi per ogni riga inserti da tag lotti esempio per prodotti farmaceutici
                        if (db.RigheDoc[i].FEL_AltriDatiGestionali != null)
                        {
                            // Free AltriDatiGestionali entries. Testo1 is TipoDato (limit 10) and
                            // Testo2 the optional text (limit 60). Double1 is written only when
                            // nonzero, and Data1 only when above MinValue.
                            for (int j = 0; j < db.RigheDoc[i].FEL_AltriDatiGestionali.Count(); j++)
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                                s = RipetiCarattere(s, ' ', 10) + "<TipoDato>" + XMLEscape(db.RigheDoc[i].FEL_AltriDatiGestionali[j].Testo1, 10) + "</TipoDato>" + riga;
                                if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].FEL_AltriDatiGestionali[j].Testo2))
                                    s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>" + XMLEscape(db.RigheDoc[i].FEL_AltriDatiGestionali[j].Testo2, 60) + "</RiferimentoTesto>" + riga;
                                if (db.RigheDoc[i].FEL_AltriDatiGestionali[j].Double1 != 0)
                                    s = RipetiCarattere(s, ' ', 10) + "<RiferimentoNumero>" + FormattaNumero(db.RigheDoc[i].FEL_AltriDatiGestionali[j].Double1) + "</RiferimentoNumero>" + riga;
                                if (db.RigheDoc[i].FEL_AltriDatiGestionali[j].Data1 > DateTime.MinValue)
                                    s = RipetiCarattere(s, ' ', 10) + "<RiferimentoData>" + db.RigheDoc[i].FEL_AltriDatiGestionali[j].Data1.ToString("yyyy-MM-dd") + "</RiferimentoData>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                            }
                        }


                        //***** AltriDatiGestionali per SCONTO e DESCRITTIVO *****
                        if (db.RigheDoc[i].Totriga == 0 && (db.RigheDoc[i].CausRiga == "S" || db.RigheDoc[i].CausRiga == "O"))
                        {
                            // Written only for zero-total S or O rows. An S row gets the fixed
                            // free-goods text, or its DesIva when Agricola is set. An O row gets
                            // Omaggio.
                            s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswTRiga</TipoDato>" + riga;
                            if (db.RigheDoc[i].CausRiga == "S")
                                if (db.RigheDoc[i].Agricola)
                                    s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>" + sUtil.ReplaceNonBasicLatin(db.RigheDoc[i].DesIva, " ") + "</RiferimentoTesto>" + riga;
                                else
                                    s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Sconto merce #SM#</RiferimentoTesto>" + riga;
                            else
                             if (db.RigheDoc[i].CausRiga == "O")
                                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Omaggio</RiferimentoTesto>" + riga;
                            else
                                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Descrittivo #DE#</RiferimentoTesto>" + riga;

                            s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                        }
                        //***** FINE DEI DATI DI SCONTO E DESCRITTIVO ****

                        //***** AltriDatiGestionali per OMAGGIO *****
                        if (db.RigheDoc[i].CausRiga == "M" | db.RigheDoc[i].CausRiga == "V" | db.RigheDoc[i].CausRiga == "R" || db.RigheDoc[i].CausRiga == "I")
                        {
                            s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswTRiga</TipoDato>" + riga;
                            if (db.RigheDoc[i].CausRiga == "M" || db.RigheDoc[i].CausRiga == "R")   //Omaggio con rivalsa
                                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Omaggio con rivalsa #OC#</RiferimentoTesto>" + riga;
                            else        //omaggio senza rivalsa/descrittivo    
                                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Omaggio senza rivalsa #OS#</RiferimentoTesto>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                        }
                        //***** FINE DEI DATI DI OMAGGIO *****

                        //CODICE LOTTO
                        if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].CodiceLotto))
                        {
                            // Lot data goes under AswLottSca. It holds the lot code, the row
                            // quantity as RiferimentoNumero, and the expiry date when above
                            // MinValue.
                            s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswLottSca</TipoDato>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>" + db.RigheDoc[i].CodiceLotto + "</RiferimentoTesto>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<RiferimentoNumero>" + FormattaNumero(db.RigheDoc[i].Quantità) + "</RiferimentoNumero>" + riga;
                            if (db.RigheDoc[i].ScadenzaLotto > DateTime.MinValue)
                                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoData>" + db.RigheDoc[i].ScadenzaLotto.ToString("yyyy-MM-dd") + "</RiferimentoData>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                        }
                        //FINE CODICE LOTTO


                        s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;


                        //***** CONAI *****
                        if (db.RigheDoc[i].Conai_Totale != 0)
                        {
                            // The CONAI line takes the next number after the row, matching the
                            // first extra increment of the numbering pass.
                            contaNrigaR++;

                            s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<Descrizione>Contributo Ambientale CONAI</Descrizione>" + riga;
                            // Quantity is the absolute CONAI weight, so a negative weight is
                            // written as positive, while PrezzoTotale keeps the sign of
                            // Conai_Totale.
                            s = RipetiCarattere(s, ' ', 8) + "<Quantita>" + FormattaNumero(Math.Abs(db.RigheDoc[i].Conai_PesoTonSoggetto)) + "</Quantita>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<UnitaMisura>" + db.RigheDoc[i].Conai_UM + "</UnitaMisura>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(db.RigheDoc[i].Conai_ImportoTon) + "</PrezzoUnitario>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(db.RigheDoc[i].Conai_Totale) + "</PrezzoTotale>" + riga;
                            // For one specific NSerie value, the CONAI rate is a fixed 22 with no
                            // Natura. For every other value it follows the row's rate and nature.
                            if (db.DatiAzienda.NSerie == "00003301")
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(22) + "</AliquotaIVA>" + riga;
                            }
                            else
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.RigheDoc[i].Aliquota * 100) + "</AliquotaIVA>" + riga;
                                if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].NaturaPA))
                                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.RigheDoc[i].NaturaPA + "</Natura>" + riga;
                            }
                            s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswSpAcces</TipoDato>" + riga;
                            // RiferimentoTesto joins a fixed prefix to Conai_Descrizione, passes
                            // the result through ReplaceNonBasicLatin and escapes it with limit
                            // 60.
                            s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>" + XMLEscape(sUtil.ReplaceNonBasicLatin("Contributo CONAI #SP09# " + db.RigheDoc[i].Conai_Descrizione, " "), 60) + "</RiferimentoTesto>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                            s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                        }
                        //***** FINE DEI DATI CONAI *****

                        //***** DATI DE RAEE *****
                        if (db.DatiAzienda.NSerie != "00001110")
                        {
                            // RAEE lines are skipped for one NSerie value. The same value is
                            // excluded in the numbering pass, the reference passes and the
                            // summary, which keeps the numbers aligned.
                            if (db.RigheDoc[i].Imp_RAEE != 0)
                            {
                                contaNrigaR++;

                                s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<Descrizione>Contributo RAEE</Descrizione>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<Quantita>" + FormattaNumero(db.RigheDoc[i].Quantità) + "</Quantita>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(db.RigheDoc[i].Imp_RAEE) + "</PrezzoUnitario>" + riga;
                                // The total is the unit amount times the quantity: Imp_RAEE 0.5
                                // with quantity 3 gives 1.5. The same product is added to
                                // SpeseAccessorie in the summary.
                                s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(db.RigheDoc[i].Imp_RAEE * db.RigheDoc[i].Quantità) + "</PrezzoTotale>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.RigheDoc[i].Aliquota * 100) + "</AliquotaIVA>" + riga;
                                if (!String.IsNullOrWhiteSpace(db.RigheDoc[i].NaturaPA))
                                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.RigheDoc[i].NaturaPA + "</Natura>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                                s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswSpAcces</TipoDato>" + riga;
                                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Contributo RAEE #SP10#</RiferimentoTesto>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                                s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                            }
                        }
                        //***** FINE DATI RAEE *****


                        //***** DATI RIGA STORNO *****
                        if (db.RigheDoc[i].CausRiga == "R" || db.RigheDoc[i].CausRiga == "I")
                        {
                            // The storno line follows the row's CONAI and RAEE lines. Its
                            // description cites the gift row's own number, NRigaR.
                            contaNrigaR++;

                            s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AB</TipoCessionePrestazione>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<Descrizione>STORNO OMAGGIO RIGA " + db.RigheDoc[i].NRigaR.ToString() + "</Descrizione>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<Quantita>1.00</Quantita>" + riga;
                            if (db.RigheDoc[i].CausRiga == "I")
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero((-db.RigheDoc[i].Totriga - db.RigheDoc[i].Conai_Totale) * (1 + db.RigheDoc[i].Aliquota)) + "</PrezzoUnitario>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero((-db.RigheDoc[i].Totriga - db.RigheDoc[i].Conai_Totale) * (1 + db.RigheDoc[i].Aliquota)) + "</PrezzoTotale>" + riga;
                            }
                            else
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(-db.RigheDoc[i].Totriga - db.RigheDoc[i].Conai_Totale) + "</PrezzoUnitario>" + riga;
                                s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(-db.RigheDoc[i].Totriga - db.RigheDoc[i].Conai_Totale) + "</PrezzoTotale>" + riga;
                            }
                            // The reversal line is written at rate 0 with the literal nature N2.2,
                            // whatever the row's own rate.
                            s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(0) + "</AliquotaIVA>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<Natura>N2.2</Natura>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswTRiga</TipoDato>" + riga;
                            s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Storno omaggio #SO#</RiferimentoTesto>" + riga;
                            s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                            s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                        }
                        //***** FINE DEI DATI RIGA STORNO *****
                    }
                }
            }

            //***** DATI SCONTI *****
            for (int i = 0; i < db.AliquoteIvaDoc.Count(); i++)
            {
                // One SC line is written per VAT entry with a nonzero ScontoCalce, and its price
                // is the negation. A discount of 15 gives -15 labelled SCONTI CALCE; -5 gives 5
                // labelled MAGGIORAZIONI. These lines carry no Quantita.
                if (db.AliquoteIvaDoc[i].ScontoCalce != 0)
                {
                    // Footer lines continue the numbering from the value left by the detail loop,
                    // which is the last counted row's highest number. If no row was counted, they
                    // start at 1.
                    contaNrigaR++;

                    s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>SC</TipoCessionePrestazione>" + riga;
                    if (db.AliquoteIvaDoc[i].ScontoCalce > 0)
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<Descrizione>SCONTI CALCE</Descrizione>" + riga;
                    }
                    else
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<Descrizione>MAGGIORAZIONI</Descrizione>" + riga;
                    }
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(-db.AliquoteIvaDoc[i].ScontoCalce) + "</PrezzoUnitario>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(-db.AliquoteIvaDoc[i].ScontoCalce) + "</PrezzoTotale>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[i].Aliquota * 100) + "</AliquotaIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[i].NaturaPA))
                        s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.AliquoteIvaDoc[i].NaturaPA + "</Natura>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswTRiga</TipoDato>" + riga;
                    s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Riga sconto #SC#</RiferimentoTesto>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                }
            }
            //***** FINE DEI DATI SCONTI *****


            //***** DATI SPESE ACCESSORIE *****
            if (db.Sp_Incasso != 0)
            {
                // Each charge line increments contaNrigaR only when it is written, so the footer
                // numbering has no gaps. The collection charge uses its own Aliquota, scaled by
                // 100, and its optional Natura.
                contaNrigaR++;

                s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Descrizione>SPESE INCASSO</Descrizione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Incasso) + "</PrezzoUnitario>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Incasso) + "</PrezzoTotale>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.Sp_Incasso_Aliquota * 100) + "</AliquotaIVA>" + riga;
                if (!String.IsNullOrWhiteSpace(db.Sp_Incasso_Natura))
                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.Sp_Incasso_Natura + "</Natura>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswSpAcces</TipoDato>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Spese incasso #SP01#</RiferimentoTesto>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
            }

            // The stamp charge line writes the rate as the literal 0.00. Natura is added only when
            // Sp_Bolli_Natura is non-blank.
            if (db.Sp_Bolli != 0)
            {
                contaNrigaR++;
                s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Descrizione>SPESE BOLLI</Descrizione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Bolli) + "</PrezzoUnitario>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Bolli) + "</PrezzoTotale>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>0.00</AliquotaIVA>" + riga;  //sp bolli è sempre esente
                if (!String.IsNullOrWhiteSpace(db.Sp_Bolli_Natura))
                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.Sp_Bolli_Natura + "</Natura>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswSpAcces</TipoDato>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Spese bolli #SP02#</RiferimentoTesto>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
            }

            if (db.DatiAzienda.NSerie != "00001281")            //non serve per 1281 perche' non specifica la somma dei bolli virtuali per il documento
            {
                // Zero-price line stating the virtual stamp duty, with the first VAT entry's rate
                // and nature. Unlike the DatiBollo test, this one compares the absolute value, so
                // a negative taxable amount whose size reaches the threshold also produces the
                // line.
                if (Math.Abs(db.Sp_Bolli_ImponibileSoggetto) >= db.Sp_Bolli_ImponibileSogliaApplicazione && db.Sp_Bolli_ImponibileSoggetto != 0)
                {
                    contaNrigaR++;
                    s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Descrizione>Assolvimento dell'imposta di bollo ai sensi dell'articolo 6, comma 2, del Dm 17 giugno 2014</Descrizione>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>0.00</PrezzoTotale>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA))
                        s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                }
            }

            // Transport and the two free charges below share the same layout: a line numbered in
            // sequence, the charge's own rate scaled by 100, an optional Natura, and an AswSpAcces
            // reference.
            if (db.Sp_Trasporto != 0)
            {
                contaNrigaR++;
                s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Descrizione>SPESE TRASPORTO</Descrizione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Trasporto) + "</PrezzoUnitario>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Trasporto) + "</PrezzoTotale>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.Sp_Trasporto_Aliquota * 100) + "</AliquotaIVA>" + riga;
                if (!String.IsNullOrWhiteSpace(db.Sp_Trasporto_Natura))
                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.Sp_Trasporto_Natura + "</Natura>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswSpAcces</TipoDato>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>Spese trasporto #SP03#</RiferimentoTesto>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
            }

            if (db.Sp_Altro1 != 0)
            {
                contaNrigaR++;
                s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + riga;
                // The free-text description is used both as Descrizione and, cut so that it fits
                // the 60 characters with #SP99#, as RiferimentoTesto.
                s = RipetiCarattere(s, ' ', 8) + "<Descrizione>" + XMLEscape(db.Sp_Altro1_Descrizione, 1000) + "</Descrizione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Altro1) + "</PrezzoUnitario>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Altro1) + "</PrezzoTotale>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.Sp_Altro1_Aliquota * 100) + "</AliquotaIVA>" + riga;
                if (!String.IsNullOrWhiteSpace(db.Sp_Altro1_Natura))
                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.Sp_Altro1_Natura + "</Natura>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswSpAcces</TipoDato>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>" + XMLEscape(db.Sp_Altro1_Descrizione, 53) + " #SP99#</RiferimentoTesto>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
            }

            if (db.Sp_Altro2 != 0)
            {
                contaNrigaR++;
                s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<Descrizione>" + XMLEscape(db.Sp_Altro2_Descrizione, 1000) + "</Descrizione>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Altro2) + "</PrezzoUnitario>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Altro2) + "</PrezzoTotale>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.Sp_Altro2_Aliquota * 100) + "</AliquotaIVA>" + riga;
                if (!String.IsNullOrWhiteSpace(db.Sp_Altro2_Natura))
                    s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.Sp_Altro2_Natura + "</Natura>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "<AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<TipoDato>AswSpAcces</TipoDato>" + riga;
                s = RipetiCarattere(s, ' ', 10) + "<RiferimentoTesto>" + XMLEscape(db.Sp_Altro2_Descrizione, 53) + " #SP99#</RiferimentoTesto>" + riga;
                s = RipetiCarattere(s, ' ', 8) + "</AltriDatiGestionali>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
            }


            // Long texts are split into 1000-character slices, each written as a zero-amount line
            // at the first VAT entry's rate. A 2500-character Rifaccorp gives slices 0 to 999,
            // 1000 to 1999 and 2000 to 2499: three lines.
            if (!String.IsNullOrWhiteSpace(db.Rifaccorp))
            {
                for (int i = 0; i < db.Rifaccorp.Length; i += 1000)
                {
                    // A substring with a length is taken only while more than 1000 characters
                    // remain; the last slice takes the rest. So exactly 2000 characters give two
                    // full slices, and the loop then stops.
                    if (db.Rifaccorp.Length > i + 1000)
                        limitato = db.Rifaccorp.Substring(i, 1000);
                    else
                        limitato = db.Rifaccorp.Substring(i);
                    contaNrigaR++;
                    s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Descrizione>" + XMLEscape(sUtil.ReplaceNonBasicLatinAndSupplement(limitato, " "), 1000) + "</Descrizione>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Quantita>0.00</Quantita>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>0.00</PrezzoTotale>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA))
                        s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                }
            }

            // Note, NoteIntento and NoteTipoDoc follow the same slicing, in that order after
            // Rifaccorp. Each slice uses up one line number.
            if (!String.IsNullOrWhiteSpace(db.Note))
            {
                for (int i = 0; i < db.Note.Length; i += 1000)
                {
                    if (db.Note.Length > i + 1000)
                        limitato = db.Note.Substring(i, 1000);
                    else
                        limitato = db.Note.Substring(i);
                    contaNrigaR++;
                    s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Descrizione>" + XMLEscape(sUtil.ReplaceNonBasicLatinAndSupplement(limitato, " "), 1000) + "</Descrizione>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Quantita>0.00</Quantita>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>0.00</PrezzoTotale>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA))
                        s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                }
            }
            if (!String.IsNullOrWhiteSpace(db.NoteIntento))
            {
                for (int i = 0; i < db.NoteIntento.Length; i += 1000)
                {
                    if (db.NoteIntento.Length > i + 1000)
                        limitato = db.NoteIntento.Substring(i, 1000);
                    else
                        limitato = db.NoteIntento.Substring(i);
                    contaNrigaR++;
                    s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Descrizione>" + XMLEscape(sUtil.ReplaceNonBasicLatinAndSupplement(limitato, " "), 1000) + "</Descrizione>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Quantita>0.00</Quantita>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>0.00</PrezzoTotale>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA))
                        s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                }
            }
            if (!String.IsNullOrWhiteSpace(db.NoteTipoDoc))
            {
                for (int i = 0; i < db.NoteTipoDoc.Length; i += 1000)
                {
                    if (db.NoteTipoDoc.Length > i + 1000)
                        limitato = db.NoteTipoDoc.Substring(i, 1000);
                    else
                        limitato = db.NoteTipoDoc.Substring(i);
                    contaNrigaR++;
                    s = RipetiCarattere(s, ' ', 6) + "<DettaglioLinee>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<NumeroLinea>" + contaNrigaR.ToString() + "</NumeroLinea>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Descrizione>" + XMLEscape(sUtil.ReplaceNonBasicLatinAndSupplement(limitato, " "), 1000) + "</Descrizione>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<Quantita>0.00</Quantita>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<PrezzoTotale>0.00</PrezzoTotale>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + riga;
                    if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA))
                        s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "</DettaglioLinee>" + riga;
                }
            }

            //***** DATI RIEPILOGO *****
            double sec_Imponibile = 0;
            double sec_Aliquota;

            // One DatiRiepilogo is written per VAT entry whose DesIva is non-blank. The first
            // entry is included even when its DesIva is blank.
            for (int j = 0; j < db.AliquoteIvaDoc.Count(); j++)
            {
                sec_Imponibile = db.AliquoteIvaDoc[j].Imponibile;
                if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[j].DesIva) || j == 0)
                {
                    sec_Aliquota = 0;
                    s = RipetiCarattere(s, ' ', 6) + "<DatiRiepilogo>" + riga;
                    //***** NEL CASO DI OMAGGI SENZA STORNO VA MESSO 0% *****
                    if (String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[j].Omaggi) || db.AliquoteIvaDoc[j].Omaggi == "M" || db.AliquoteIvaDoc[j].Omaggi == "V" || db.AliquoteIvaDoc[j].Omaggi == "S" || db.AliquoteIvaDoc[j].Omaggi == "O")
                    {
                        // Omaggi blank, M, V, S or O keeps the entry's real rate and nature. Any
                        // other value is written as rate 0 with N2.2. sec_Aliquota records which
                        // case was chosen, for the EsigibilitaIVA test below.
                        sec_Aliquota = db.AliquoteIvaDoc[j].Aliquota;
                        s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[j].Aliquota * 100) + "</AliquotaIVA>" + riga;
                        if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[j].NaturaPA))
                        {
                            s = RipetiCarattere(s, ' ', 8) + "<Natura>" + db.AliquoteIvaDoc[j].NaturaPA + "</Natura>" + riga;
                        }
                    }
                    else
                    {
                        sec_Aliquota = 0;
                        s = RipetiCarattere(s, ' ', 8) + "<AliquotaIVA>" + FormattaNumero(0) + "</AliquotaIVA>" + riga;
                        s = RipetiCarattere(s, ' ', 8) + "<Natura>N2.2</Natura>" + riga;
                    }

                    //AGGIUNGI SE SPESE O BOLLI HANNO QUESTA CODIVA
                    double importoNonSoggettiIva = 0;
                    // SpeseAccessorie collects the amounts of this VAT code that were written as
                    // separate lines: incasso, bolli, trasporto, altro1 and altro2 when their
                    // CodIva matches, plus CONAI and RAEE of rows with the same Codiva. Transport
                    // 10 plus a row with CONAI 2.5 gives 12.5.
                    if (db.Sp_Incasso_CodIva == db.AliquoteIvaDoc[j].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Incasso;
                    }
                    if (db.Sp_Bolli_CodIva == db.AliquoteIvaDoc[j].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Bolli;
                    }
                    if (db.Sp_Trasporto_CodIva == db.AliquoteIvaDoc[j].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Trasporto;
                    }
                    if (db.Sp_Altro1_CodIva == db.AliquoteIvaDoc[j].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Altro1;
                    }
                    if (db.Sp_Altro2_CodIva == db.AliquoteIvaDoc[j].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Altro2;
                    }
                    // A row is added if it has CONAI or RAEE. RAEE adds Imp_RAEE times quantity,
                    // except under the excluded NSerie value, where only CONAI counts.
                    for (int r = 0; r < db.RigheDoc.Count(); r++)
                        if ((db.RigheDoc[r].Conai_Totale != 0 || db.RigheDoc[r].Imp_RAEE != 0) && db.RigheDoc[r].Codiva == db.AliquoteIvaDoc[j].CodIva)
                        {
                            importoNonSoggettiIva += db.RigheDoc[r].Conai_Totale;
                            if (db.DatiAzienda.NSerie != "00001110")
                            {
                                importoNonSoggettiIva += db.RigheDoc[r].Imp_RAEE * db.RigheDoc[r].Quantità;    //solo se la quantità è per ogni quantità
                            }
                        }

                    // The sum is rounded to two places away from zero. The element is omitted only
                    // when the sum is exactly zero.
                    if (importoNonSoggettiIva != 0)
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<SpeseAccessorie>" + FormattaNumero(Math.Round(importoNonSoggettiIva, 2, MidpointRounding.AwayFromZero)) + "</SpeseAccessorie>" + riga;
                    }
                    // The cast gives FormattaNumero a decimal instead of the double held in
                    // sec_Imponibile. Imponibile itself is written as stored.
                    s = RipetiCarattere(s, ' ', 8) + "<ImponibileImporto>" + FormattaNumero((decimal)sec_Imponibile) + "</ImponibileImporto>" + riga; //solo se non esente

                    if (String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[j].Omaggi) || db.AliquoteIvaDoc[j].Omaggi == "M" || db.AliquoteIvaDoc[j].Omaggi == "V" || db.AliquoteIvaDoc[j].Omaggi == "S" || db.AliquoteIvaDoc[j].Omaggi == "O")
                    {
                        s = RipetiCarattere(s, ' ', 8) + "<Imposta>" + FormattaNumero(db.AliquoteIvaDoc[j].Imposta) + "</Imposta>" + riga;
                        // SplitPayment forces EsigibilitaIVA S. Otherwise the stored
                        // EsigibilitaIVA is written only for a rate above zero, so exempt entries
                        // and zero-rate gift entries carry none.
                        if (db.AliquoteIvaDoc[j].SplitPayment)
                            s = RipetiCarattere(s, ' ', 8) + "<EsigibilitaIVA>S</EsigibilitaIVA>" + riga;
                        else
                        {
                            if (sec_Aliquota > 0)                      //inserisce tag solo per iva >0
                            {
                                s = RipetiCarattere(s, ' ', 8) + "<EsigibilitaIVA>" + db.AliquoteIvaDoc[j].EsigibilitaIVA + "</EsigibilitaIVA>" + riga;
                            }
                        }
                        // RiferimentoNormativo reuses DesIva, escaped with limit 100, whenever the
                        // entry has a non-blank NaturaPA.
                        if (!String.IsNullOrWhiteSpace(db.AliquoteIvaDoc[j].NaturaPA))
                        {
                            s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNormativo>" + XMLEscape(db.AliquoteIvaDoc[j].DesIva, 100) + "</RiferimentoNormativo>" + riga;
                        }
                    }
                    else
                    {
                        // Gift entries that take the rate-0 path get zero tax and a fixed legal
                        // reference instead of DesIva.
                        s = RipetiCarattere(s, ' ', 8) + "<Imposta>" + FormattaNumero(0) + "</Imposta>" + riga;
                        s = RipetiCarattere(s, ' ', 8) + "<RiferimentoNormativo>Omaggi art. 2 c. 2 n. 4 DPR 633/72</RiferimentoNormativo>" + riga;
                    }
                    s = RipetiCarattere(s, ' ', 6) + "</DatiRiepilogo>" + riga;
                }
            }
            //***** FINE DATI RIEPILOGO *************************************
            s = RipetiCarattere(s, ' ', 4) + "</DatiBeniServizi>" + riga;
            //***** FINE DATI BENI E SERVIZI ************************************

            //***** DATI PAGAMENTO *************
            if (db.ScadenzeDoc != null ? db.ScadenzeDoc.Count() > 0 : false)
            {
                // DatiPagamento needs a non-null, non-empty ScadenzeDoc. One installment gives
                // TP02; two or more give TP01.
                s = RipetiCarattere(s, ' ', 4) + "<DatiPagamento>" + riga;
                s = RipetiCarattere(s, ' ', 6) + "<CondizioniPagamento>" + ((db.ScadenzeDoc.Count() <= 1) ? "TP02" : "TP01") + "</CondizioniPagamento>" + riga;
                for (int j = 0; j < db.ScadenzeDoc.Count(); j++)
                {
                    s = RipetiCarattere(s, ' ', 6) + "<DettaglioPagamento>" + riga; ;
                    // Beneficiario is the seller: the party's RagioneSociale when TipoAnag is 1,
                    // the company's otherwise, escaped with limit 200.
                    s = RipetiCarattere(s, ' ', 8) + "<Beneficiario>" + XMLEscape(db.TipoAnag == 1 ? db.RagioneSociale : db.DatiAzienda.RagioneSociale, 200) + "</Beneficiario>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<ModalitaPagamento>" + db.CodPagPA + "</ModalitaPagamento>" + riga;

                    // With Finemese, the reference date moves to the last day of the document's
                    // month, found with DaysInMonth. A document dated the 10th of a 30-day month
                    // refers to the 30th. Otherwise the document date itself is used.
                    if (db.Finemese)
                        s = RipetiCarattere(s, ' ', 8) + "<DataRiferimentoTerminiPagamento>" + new DateTime(db.DataDoc.Year, db.DataDoc.Month, (DateTime.DaysInMonth(db.DataDoc.Year, db.DataDoc.Month))).ToString("yyyy-MM-dd") + "</DataRiferimentoTerminiPagamento>" + riga;
                    else
                        s = RipetiCarattere(s, ' ', 8) + "<DataRiferimentoTerminiPagamento>" + db.DataDoc.ToString("yyyy-MM-dd") + "</DataRiferimentoTerminiPagamento>" + riga;

                    // The 1-based installment index selects scad1 through scad12. A thirteenth or
                    // later installment gets no GiorniTerminiPagamento, but its due date and
                    // amount are still written.
                    switch (j + 1)
                    {
                        case 1:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad1 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 2:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad2 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 3:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad3 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 4:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad4 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 5:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad5 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 6:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad6 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 7:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad7 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 8:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad8 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 9:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad9 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 10:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad10 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 11:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad11 + "</GiorniTerminiPagamento>" + riga;
                            break;
                        case 12:
                            s = RipetiCarattere(s, ' ', 8) + "<GiorniTerminiPagamento>" + db.scad12 + "</GiorniTerminiPagamento>" + riga;
                            break;
                    }

                    s = RipetiCarattere(s, ' ', 8) + "<DataScadenzaPagamento>" + db.ScadenzeDoc[j].ScadenzaRata.ToString("yyyy-MM-dd") + "</DataScadenzaPagamento>" + riga;
                    s = RipetiCarattere(s, ' ', 8) + "<ImportoPagamento>" + FormattaNumero(db.ScadenzeDoc[j].ImportoRata) + "</ImportoPagamento>" + riga;

                    // TipoPag 1 or 4 takes bank data from Banca, IBAN, Abi and Cab. Any other
                    // value uses the Ns fields, and each field is written only when non-blank.
                    if (db.TipoPag == 1 || db.TipoPag == 4)    //bonifico e ri.ba dati pagamento da banca
                    {
                        if (!String.IsNullOrWhiteSpace(db.Banca))
                            s = RipetiCarattere(s, ' ', 8) + "<IstitutoFinanziario>" + XMLEscape(db.Banca, 80) + "</IstitutoFinanziario>" + riga;
                        if (!String.IsNullOrWhiteSpace(db.IBAN))
                        {
                            // Spaces are removed before the length test. An IBAN that is not 27
                            // characters long after this is left out, while the bank name and
                            // codes are still written.
                            string iban = db.IBAN.Replace(" ", "");
                            if (iban.Length == 27)
                                s = RipetiCarattere(s, ' ', 8) + "<IBAN>" + iban + "</IBAN>" + riga;
                        }
                        if (!String.IsNullOrWhiteSpace(db.Abi))
                            s = RipetiCarattere(s, ' ', 8) + "<ABI>" + db.Abi + "</ABI>" + riga;
                        if (!String.IsNullOrWhiteSpace(db.Cab))
                            s = RipetiCarattere(s, ' ', 8) + "<CAB>" + db.Cab + "</CAB>" + riga;
                    }
                    else    //dati aggiuntivi in caso di metodi di pagamento diifferenti
                    {
                        if (!String.IsNullOrWhiteSpace(db.NsBanca))
                            s = RipetiCarattere(s, ' ', 8) + "<IstitutoFinanziario>" + XMLEscape(db.NsBanca, 80) + "</IstitutoFinanziario>" + riga;
                        // The Ns IBAN also has its spaces removed but is written without a length
                        // test.
                        if (!String.IsNullOrWhiteSpace(db.NsIBAN))
                            s = RipetiCarattere(s, ' ', 8) + "<IBAN>" + db.NsIBAN.Replace(" ", "") + "</IBAN>" + riga;
                        if (!String.IsNullOrWhiteSpace(db.NsABI))
                            s = RipetiCarattere(s, ' ', 8) + "<ABI>" + db.NsABI + "</ABI>" + riga;
                        if (!String.IsNullOrWhiteSpace(db.NsCAB))
                            s = RipetiCarattere(s, ' ', 8) + "<CAB>" + db.NsCAB + "</CAB>" + riga;
                    }
                    s = RipetiCarattere(s, ' ', 6) + "</DettaglioPagamento>" + riga;
                }
                s = RipetiCarattere(s, ' ', 4) + "</DatiPagamento>" + riga;
            }
            //***** FINE DATI PAGAMENTO ********

            //*****ANNESSI
            if (db.Allegati != null)
            {
                // Each attachment becomes one Allegati element after DatiPagamento. Testo1 is the
                // name, Testo2 the format, Testo3 the description and Testo4 the content, each
                // inserted as stored.
                for (int i = 0; i < db.Allegati.Count(); i++)
                {
                    s = RipetiCarattere(s, ' ', 4) + "<Allegati>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "<NomeAttachment>" + db.Allegati[i].Testo1 + "</NomeAttachment>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "<FormatoAttachment>" + db.Allegati[i].Testo2 + "</FormatoAttachment>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "<DescrizioneAttachment>" + db.Allegati[i].Testo3 + "</DescrizioneAttachment>" + riga;
                    s = RipetiCarattere(s, ' ', 6) + "<Attachment>" + db.Allegati[i].Testo4 + "</Attachment>" + riga;
                    s = RipetiCarattere(s, ' ', 4) + "</Allegati>" + riga;
                }
            }
            //*****FINE ANNESSI
            //***** FINE FatturaElettronicaBody *********************************
            s = RipetiCarattere(s, ' ', 2) + "</FatturaElettronicaBody>" + riga;
            // The root element closes last, with no indentation, after the body.
            s = s + "</p:FatturaElettronica>" + riga;

            // The whole document is returned as one string. The NRigaR values written into
            // db.RigheDoc stay set after the call.
            return s;
        }
    }
}
