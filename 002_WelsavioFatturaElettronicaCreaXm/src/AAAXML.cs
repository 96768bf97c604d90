/*
 * Builds a FatturaPA 1.2 electronic invoice as one XML string from a TestataDoc and the
 * collections it carries: document rows, VAT summary entries, due dates, attachments and
 * extra-data lists. The single method writes the document from top to bottom: transmission data,
 * seller and buyer, general data, line details, the VAT summary, payments and attachments. Every
 * line it appends ends with CRLF and is indented with Spazi. TipoAnag picks the seller. With 0 the
 * company in DatiAzienda invoices the party held on db; with 1 the roles swap. A first pass writes
 * NRigaR into db.RigheDoc, and the order, DDT and detail sections all read those line numbers.
 */
namespace Welsavio.FatturaElettronicaCreaXml
{
    using Welsavio.Utility;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    internal static partial class AAAXML
    {
        /// <summary>
        /// Builds the XML in memory and returns it. It mutates db.RigheDoc by setting NRigaR on
        /// every row that becomes a detail line, and callers see that change. Several later
        /// sections index db.AliquoteIvaDoc[0] without a count check: zero-total rows, note and
        /// reference lines, and the stamp-duty line. The document therefore needs at least one VAT
        /// summary entry whenever those sections run. The order of the appends is the element order
        /// of the output, so moving a block moves it in the file.
        /// </summary>
        public static string EsportaInCartella2022(TestataDoc db)
        {
            // One StringUtility instance serves the whole method. It supplies the character
            // replacement used on addresses, place names, descriptions, article codes and chunked
            // notes.
            StringUtility u = new StringUtility();
            // Every appended piece ends with this CRLF pair, so the returned text uses Windows
            // line endings throughout, including after the closing root tag.
            string ac = "\r\n";


            // The declaration announces UTF-8, but the method returns a .NET string. The bytes
            // actually produced depend on how the caller writes this text out.
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + ac);
            // Nuove righe obbligatorie per la Fattura Elettronica 1.2.0
            if (db.TipoSoggettoPA == TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione)
                sb.Append("<p:FatturaElettronica versione=\"FPA12\"" + ac);
            else
                sb.Append("<p:FatturaElettronica versione=\"FPR12\"" + ac);
            // The root start tag is spread over several appends. Only the schemaLocation line
            // closes it with '>', so these four appends must stay together and in this order,
            // right after the versione line.
            sb.Append("xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"" + ac);
            sb.Append("xmlns:p=\"http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2\"" + ac);
            sb.Append("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" + ac);
            sb.Append("xsi:schemaLocation=\"http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2 fatturaordinaria_v1.2.xsd\">" + ac);


            #region HEADER
            // The header holds the transmission data, the seller (CedentePrestatore) and the buyer
            // (CessionarioCommittente). For TipoAnag 1 documents it also holds the
            // SoggettoEmittente marker.
            sb.Append(Spazi(2) + "<FatturaElettronicaHeader>" + ac);

            sb.Append(Spazi(4) + "<DatiTrasmissione>" + ac);

            // The transmitter is always declared as Italian, whatever TipoAnag is. Its identity
            // always comes from DatiAzienda, never from the party on db.
            sb.Append(Spazi(6) + "<IdTrasmittente>" + ac);
            sb.Append(Spazi(8) + "<IdPaese>IT</IdPaese>" + ac);
            // IdCodice is the company's tax code when that is non-empty, and its VAT number
            // otherwise. Neither value is checked further before it is written.
            if (!string.IsNullOrEmpty(db.DatiAzienda.CodiceFiscale))
                sb.Append(Spazi(8) + "<IdCodice>" + db.DatiAzienda.CodiceFiscale + "</IdCodice>" + ac);
            else
                sb.Append(Spazi(8) + "<IdCodice>" + db.DatiAzienda.PartitaIva + "</IdCodice>" + ac);
            sb.Append(Spazi(6) + "</IdTrasmittente>" + ac);

            // NEsportazione is written unchanged as ProgressivoInvio. Whatever keeps it unique
            // across sends lies outside this method.
            sb.Append(Spazi(6) + "<ProgressivoInvio>" + db.NEsportazione + "</ProgressivoInvio>" + ac);

            // FormatoTrasmissione and CodiceDestinatario depend on both TipoAnag and
            // TipoSoggettoPA. With TipoAnag 0, a public-administration recipient gets FPA12 and an
            // office code. An intermediary that is not a natural person (PF false) gets FPR12 and
            // the same office code. Every other TipoAnag 0 case gets FPR12 and the fixed
            // seven-zero code. All TipoAnag 1 documents take the else branch below and get FPR12
            // with the fixed code.
            if (db.TipoAnag == 0)
            {
                if (db.TipoSoggettoPA == TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione)
                {
                    sb.Append(Spazi(6) + "<FormatoTrasmissione>FPA12</FormatoTrasmissione>" + ac);
                    // SpedCodUfficioPA takes precedence when it is non-empty; CodUfficioPA is the
                    // fallback. The intermediary branch below uses the same precedence.
                    sb.Append(Spazi(6) + "<CodiceDestinatario>" + (string.IsNullOrEmpty(db.SpedCodUfficioPA) ? db.CodUfficioPA : db.SpedCodUfficioPA)  + "</CodiceDestinatario>" + ac);
                }
                else
                {
                    sb.Append(Spazi(6) + "<FormatoTrasmissione>FPR12</FormatoTrasmissione>" + ac);
                    if (db.TipoSoggettoPA == TestataDoc.TipoSoggettoFattEl.Intermediario)
                    {
                        // For an intermediary, PF true falls back to the fixed seven-zero code,
                        // and only a non-person intermediary receives the office code.
                        if (db.PF)
                            sb.Append(Spazi(6) + "<CodiceDestinatario>0000000</CodiceDestinatario>" + ac);
                        else
                            sb.Append(Spazi(6) + "<CodiceDestinatario>" + (string.IsNullOrEmpty(db.SpedCodUfficioPA) ? db.CodUfficioPA : db.SpedCodUfficioPA) + "</CodiceDestinatario>" + ac);
                    }
                    else
                    {
                        sb.Append(Spazi(6) + "<CodiceDestinatario>0000000</CodiceDestinatario>" + ac);
                    }
                }
            }
            else
            {
                sb.Append(Spazi(6) + "<FormatoTrasmissione>FPR12</FormatoTrasmissione>" + ac);
                sb.Append(Spazi(6) + "<CodiceDestinatario>0000000</CodiceDestinatario>" + ac);
            }

            // ContattiTrasmittente opens only when the company has a phone or an e-mail. Each
            // child is written only when its own value is present, and the inner checks repeat the
            // outer ones. So the block never closes empty.
            if (!string.IsNullOrEmpty(db.DatiAzienda.NumeroTelefono) || !string.IsNullOrWhiteSpace(db.DatiAzienda.Email))
            {
                sb.Append(Spazi(6) + "<ContattiTrasmittente>" + ac);
                if (!string.IsNullOrEmpty(db.DatiAzienda.NumeroTelefono))
                    sb.Append(Spazi(8) + "<Telefono>" + FormattaTelefono(db.DatiAzienda.NumeroTelefono, 12) + "</Telefono>" + ac);
                if (!string.IsNullOrWhiteSpace(db.DatiAzienda.Email))
                    sb.Append(Spazi(8) + "<Email>" + db.DatiAzienda.Email + "</Email>" + ac);
                sb.Append(Spazi(6) + "</ContattiTrasmittente>" + ac);
            }

            // PECDestinatario is written only for private non-intermediary recipients when
            // TipoAnag is 0, and only when db.PEC is filled.
            if (db.TipoAnag == 0)
            {
                if (db.TipoSoggettoPA != TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione)
                    if (!(db.TipoSoggettoPA == TestataDoc.TipoSoggettoFattEl.Intermediario) && !string.IsNullOrWhiteSpace(db.PEC)) sb.Append(Spazi(6) + "<PECDestinatario>" + db.PEC + "</PECDestinatario>" + ac);
            }


            // Closing DatiTrasmissione here means PECDestinatario, when written, is its last
            // child, after the contacts.
            sb.Append(Spazi(4) + "</DatiTrasmissione>" + ac);
            #endregion


            #region CEDENTE PRESTATORE
            // The seller block. With TipoAnag 0 the seller is the company (DatiAzienda), always
            // Italian. With TipoAnag 1 it is the party stored on db, with its own country code,
            // VAT number and tax code.
            sb.Append(Spazi(4) + "<CedentePrestatore>" + ac);

            sb.Append(Spazi(6) + "<DatiAnagrafici>" + ac);
            sb.Append(Spazi(8) + "<IdFiscaleIVA>" + ac);
            // The seller's IdFiscaleIVA is always written on both paths. Unlike the buyer block,
            // nothing here skips it when the VAT number is empty.
            if (db.TipoAnag == 1)
            {
                // For TipoAnag 1 both IdPaese and IdCodice come from db as stored; the country
                // code is not upper-cased here, unlike on the foreign-buyer path.
                sb.Append(Spazi(10) + "<IdPaese>" + db.ISONazione + "</IdPaese>" + ac);
                sb.Append(Spazi(10) + "<IdCodice>" + db.PartitaIVA + "</IdCodice>" + ac);
            }
            else
            {
                sb.Append(Spazi(10) + "<IdPaese>IT</IdPaese>" + ac);
                sb.Append(Spazi(10) + "<IdCodice>" + db.DatiAzienda.PartitaIva + "</IdCodice>" + ac);
            }
            sb.Append(Spazi(8) + "</IdFiscaleIVA>" + ac);

            // The seller's CodiceFiscale is optional on both paths. It is taken from DatiAzienda
            // or from db to match the IdFiscaleIVA source, and it is omitted when empty.
            if (db.TipoAnag == 0)
            {
                if (!string.IsNullOrEmpty(db.DatiAzienda.CodiceFiscale)) sb.Append(Spazi(8) + "<CodiceFiscale>" + db.DatiAzienda.CodiceFiscale + "</CodiceFiscale>" + ac);
            }
            else
            {
                if (!string.IsNullOrEmpty(db.CodiceFiscale)) sb.Append(Spazi(8) + "<CodiceFiscale>" + db.CodiceFiscale + "</CodiceFiscale>" + ac);
            }

            // From here the two paths differ in more than the data source. Only the company path
            // writes CodEORI, its own RegimeFiscale, the REA registration and contacts. The db
            // path writes a fixed regime and a CAP that depends on the country.
            if (db.TipoAnag == 0)
            {
                sb.Append(Spazi(8) + "<Anagrafica>" + ac);
                // PFisica splits the company name into Nome and Cognome. The same flag later picks
                // the withholding type RT01 or RT02 in DatiRitenuta.
                if (db.DatiAzienda.PFisica)
                {
                    // Sono divisi in nome e cognome per le persone fisiche
                    sb.Append(Spazi(10) + "<Nome>" + XMLEscape(db.DatiAzienda.Nome, 60) + "</Nome>" + ac);
                    sb.Append(Spazi(10) + "<Cognome>" + XMLEscape(db.DatiAzienda.Cognome, 60) + "</Cognome>" + ac);
                }
                else
                {
                    // Unico campo per le società
                    sb.Append(Spazi(10) + "<Denominazione>" + XMLEscape((db.DatiAzienda.RagioneSociale + " " + db.DatiAzienda.RagioneSociale2).Trim(), 80) + "</Denominazione>" + ac);                    
                }
                // CodEORI sits inside Anagrafica after the name fields and is written only when
                // DatiAzienda.CodEORI is non-empty.
                if (!string.IsNullOrEmpty(db.DatiAzienda.CodEORI)) sb.Append(Spazi(10) + "<CodEORI>" + db.DatiAzienda.CodEORI + "</CodEORI>" + ac);
                sb.Append(Spazi(8) + "</Anagrafica>" + ac);
                // RegimeFiscale is copied from DatiAzienda. No default applies when it is empty,
                // so an empty element would be written.
                sb.Append(Spazi(8) + "<RegimeFiscale>" + db.DatiAzienda.RegimeFiscale + "</RegimeFiscale>" + ac);
                sb.Append(Spazi(6) + "</DatiAnagrafici>" + ac);

                // The company's registered office is always Italian here: Nazione is fixed to IT
                // and CAP is copied as stored.
                sb.Append(Spazi(6) + "<Sede>" + ac);
                // Address and place name are escaped first and then passed through
                // ReplaceNonBasicLatinAndSupplement with a space as replacement. The other address
                // blocks in this method apply the same two steps in the same order.
                sb.Append(Spazi(8) + "<Indirizzo>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.DatiAzienda.Indirizzo, 60), " ") + "</Indirizzo>" + ac);
                sb.Append(Spazi(8) + "<CAP>" + db.DatiAzienda.CAP + "</CAP>" + ac);
                sb.Append(Spazi(8) + "<Comune>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.DatiAzienda.Località, 60), " ") + "</Comune>" + ac);
                // The province is upper-cased and left out when empty; e.g. a stored "mi" is
                // written as MI.
                if (!string.IsNullOrEmpty(db.DatiAzienda.Prov)) sb.Append(Spazi(8) + "<Provincia>" + db.DatiAzienda.Prov.ToUpper() + "</Provincia>" + ac);
                sb.Append(Spazi(8) + "<Nazione>IT</Nazione>" + ac);
                sb.Append(Spazi(6) + "</Sede>" + ac);

                // IscrizioneREA needs both the office and the number to be non-blank. It is
                // skipped altogether when SocioUnico or StatoLiquidazione equals 2, so inside the
                // block neither of them is 2.
                if (!string.IsNullOrWhiteSpace(db.DatiAzienda.ProvUfficioREA) && !string.IsNullOrWhiteSpace(db.DatiAzienda.REA) && db.DatiAzienda.SocioUnico != 2 && db.DatiAzienda.StatoLiquidazione != 2)
                {
                    sb.Append(Spazi(6) + "<IscrizioneREA>" + ac);
                    sb.Append(Spazi(8) + "<Ufficio>" + db.DatiAzienda.ProvUfficioREA + "</Ufficio>" + ac);
                    sb.Append(Spazi(8) + "<NumeroREA>" + db.DatiAzienda.REA + "</NumeroREA>" + ac);
                    // CapitaleSociale is optional and left out when it is zero. Any other value,
                    // including a negative one, goes through FormattaNumero.
                    if (db.DatiAzienda.CapitaleSociale != 0)
                        sb.Append(Spazi(8) + "<CapitaleSociale>" + FormattaNumero(db.DatiAzienda.CapitaleSociale) + "</CapitaleSociale>" + ac);
                    if (db.DatiAzienda.SocioUnico != 2)
                    {
                        // SocioUnico 0 writes SM; any other value that reaches this point writes
                        // SU.
                        if (db.DatiAzienda.SocioUnico == 0)
                            sb.Append(Spazi(8) + "<SocioUnico>SM</SocioUnico>" + ac);
                        else
                            sb.Append(Spazi(8) + "<SocioUnico>SU</SocioUnico>" + ac);
                    }
                    if (db.DatiAzienda.StatoLiquidazione != 2)
                    {
                        // StatoLiquidazione 0 writes LN; any other value that reaches this point
                        // writes LS.
                        if (db.DatiAzienda.StatoLiquidazione == 0)
                            sb.Append(Spazi(8) + "<StatoLiquidazione>LN</StatoLiquidazione>" + ac);
                        else
                            sb.Append(Spazi(8) + "<StatoLiquidazione>LS</StatoLiquidazione>" + ac);
                    }
                    sb.Append(Spazi(6) + "</IscrizioneREA>" + ac);
                }

                // The seller's contacts: phone, fax and e-mail are each written only when
                // non-blank, and the block opens only if at least one of them is. Phone and fax
                // share the FormattaTelefono call with 12.
                if ((!string.IsNullOrWhiteSpace(db.DatiAzienda.NumeroTelefono) || !string.IsNullOrWhiteSpace(db.DatiAzienda.NumeroFax) || !string.IsNullOrWhiteSpace(db.DatiAzienda.Email)))
                {
                    sb.Append(Spazi(6) + "<Contatti>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.DatiAzienda.NumeroTelefono))
                    {
                        sb.Append(Spazi(8) + "<Telefono>" + FormattaTelefono(db.DatiAzienda.NumeroTelefono, 12) + "</Telefono>" + ac);
                    }
                    if (!string.IsNullOrWhiteSpace(db.DatiAzienda.NumeroFax))
                    {
                        sb.Append(Spazi(8) + "<Fax>" + FormattaTelefono(db.DatiAzienda.NumeroFax, 12) + "</Fax>" + ac);
                    }
                    if (!string.IsNullOrWhiteSpace(db.DatiAzienda.Email)) sb.Append(Spazi(8) + "<Email>" + db.DatiAzienda.Email + "</Email>" + ac);
                    sb.Append(Spazi(6) + "</Contatti>" + ac);
                }
            }
            else
            {
                sb.Append(Spazi(8) + "<Anagrafica>" + ac);
                // For the db party, PF picks Nome and Cognome or Denominazione. RagioneSociale and
                // Rag2 are joined with a space only when Rag2 is non-empty, so no trailing space
                // appears.
                if (db.PF)
                {
                    // Sono divisi in nome e cognome per le persone fisiche
                    sb.Append(Spazi(10) + "<Nome>" + XMLEscape(db.Nome, 60) + "</Nome>" + ac);
                    sb.Append(Spazi(10) + "<Cognome>" + XMLEscape(db.Cognome, 60) + "</Cognome>" + ac);
                }
                else
                {
                    // Unico campo per le società
                    sb.Append(Spazi(10) + "<Denominazione>" + XMLEscape(string.IsNullOrEmpty(db.Rag2) ? db.RagioneSociale : db.RagioneSociale + " " + db.Rag2, 80) + "</Denominazione>" + ac);
                }
                sb.Append(Spazi(8) + "</Anagrafica>" + ac);
                // A TipoAnag 1 seller always declares regime RF18, regardless of any data on db.
                sb.Append(Spazi(8) + "<RegimeFiscale>RF18</RegimeFiscale>" + ac);
                sb.Append(Spazi(6) + "</DatiAnagrafici>" + ac);

                sb.Append(Spazi(6) + "<Sede>" + ac);
                // Street and house number are joined with a space and trimmed. E.g. Indirizzo "X"
                // with NumCivico "12" gives "X 12", and an empty NumCivico gives "X" without a
                // trailing space.
                sb.Append(Spazi(8) + "<Indirizzo>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape((db.Indirizzo + " " + db.NumCivico).Trim(), 60), " ") + "</Indirizzo>" + ac);
                // Only the exact string "IT" keeps the stored postcode; any other value, including
                // lower-case "it", gets the fixed CAP 00000. Nazione then repeats ISONazione as
                // stored.
                if (db.ISONazione == "IT")
                    sb.Append(Spazi(8) + "<CAP>" + db.CAP + "</CAP>" + ac);
                else
                    sb.Append(Spazi(8) + "<CAP>00000</CAP>" + ac);
                sb.Append(Spazi(8) + "<Comune>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Località, 60), " ") + "</Comune>" + ac);
                if (!string.IsNullOrEmpty(db.Provincia)) sb.Append(Spazi(8) + "<Provincia>" + db.Provincia.ToUpper() + "</Provincia>" + ac);
                sb.Append(Spazi(8) + "<Nazione>" + db.ISONazione + "</Nazione>" + ac);
                sb.Append(Spazi(6) + "</Sede>" + ac);

            }

            // RiferimentoAmministrazione is written for both TipoAnag paths. It comes last inside
            // CedentePrestatore, after Sede and the optional REA and contact blocks.
            if (!string.IsNullOrEmpty(db.RiferimentiAmministrazione))
                sb.Append(Spazi(6) + "<RiferimentoAmministrazione>" + XMLEscape(db.RiferimentiAmministrazione, 20) + "</RiferimentoAmministrazione>" + ac);
            sb.Append(Spazi(4) + "</CedentePrestatore>" + ac);
            #endregion


            #region CESSIONARIO COMMITTENTE
            // The buyer block mirrors the seller choice. It holds the db party with TipoAnag 0 and
            // the company with TipoAnag 1.
            sb.Append(Spazi(4) + "<CessionarioCommittente>" + ac);
            sb.Append(Spazi(6) + "<DatiAnagrafici>" + ac);
            if (db.TipoAnag == 0)
            {
                // For an Italian buyer both identifiers are optional. IdFiscaleIVA appears only
                // when PartitaIVA is non-blank, and CodiceFiscale only when it is filled
                // (upper-cased). A private person can therefore appear with the tax code alone.
                if (db.ISONazione == "IT")
                {
                    if (!string.IsNullOrWhiteSpace(db.PartitaIVA))
                    {
                        sb.Append(Spazi(8) + "<IdFiscaleIVA>" + ac);
                        sb.Append(Spazi(10) + "<IdPaese>" + db.ISONazione + "</IdPaese>" + ac);
                        sb.Append(Spazi(10) + "<IdCodice>" + db.PartitaIVA + "</IdCodice>" + ac);
                        sb.Append(Spazi(8) + "</IdFiscaleIVA>" + ac);
                    }
                    if (!string.IsNullOrWhiteSpace(db.CodiceFiscale)) sb.Append(Spazi(8) + "<CodiceFiscale>" + db.CodiceFiscale.ToUpper() + "</CodiceFiscale>" + ac);
                }
                else
                {
                    // A foreign buyer always gets IdFiscaleIVA with the upper-cased country code,
                    // and no CodiceFiscale is written. Without a VAT number, IdCodice falls back
                    // to a fixed all-nines code.
                    sb.Append(Spazi(8) + "<IdFiscaleIVA>" + ac);
                    sb.Append(Spazi(10) + "<IdPaese>" + db.ISONazione.ToUpper() + "</IdPaese>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.PartitaIVA))
                        sb.Append(Spazi(10) + "<IdCodice>" + db.PartitaIVA + "</IdCodice>" + ac);
                    else
                        sb.Append(Spazi(10) + "<IdCodice>99999999999</IdCodice>" + ac);
                    sb.Append(Spazi(8) + "</IdFiscaleIVA>" + ac);
                }


                sb.Append(Spazi(8) + "<Anagrafica>" + ac);
                // Natural persons (PF true) get Nome and Cognome. Otherwise RagioneSociale and
                // Rag2 are joined and trimmed into Denominazione, so an empty Rag2 leaves no
                // trailing space.
                if (!db.PF)
                    sb.Append(Spazi(10) + "<Denominazione>" + XMLEscape((db.RagioneSociale + " " + db.Rag2).Trim(), 80) + "</Denominazione>" + ac);
                else
                {
                    sb.Append(Spazi(10) + "<Nome>" + XMLEscape(db.Nome, 60) + "</Nome>" + ac);
                    sb.Append(Spazi(10) + "<Cognome>" + XMLEscape(db.Cognome, 60) + "</Cognome>" + ac);
                }
                sb.Append(Spazi(8) + "</Anagrafica>" + ac);
                sb.Append(Spazi(6) + "</DatiAnagrafici>" + ac);

                sb.Append(Spazi(6) + "<Sede>" + ac);
                // The buyer's Sede follows the same rules as the db-party seller: joined street
                // and number, the fixed CAP outside IT, and the country as stored.
                sb.Append(Spazi(8) + "<Indirizzo>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape((db.Indirizzo + " " + db.NumCivico).Trim(), 60), " ") + "</Indirizzo>" + ac);
                if (db.ISONazione == "IT")
                    sb.Append(Spazi(8) + "<CAP>" + db.CAP + "</CAP>" + ac);
                else
                    sb.Append(Spazi(8) + "<CAP>00000</CAP>" + ac);
                sb.Append(Spazi(8) + "<Comune>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Località, 60), " ") + "</Comune>" + ac);
                if (!string.IsNullOrWhiteSpace(db.Provincia)) sb.Append(Spazi(8) + "<Provincia>" + db.Provincia.ToUpper() + "</Provincia>" + ac);
                sb.Append(Spazi(8) + "<Nazione>" + db.ISONazione + "</Nazione>" + ac);
                sb.Append(Spazi(6) + "</Sede>" + ac);
            }
            else
            {
                // With TipoAnag 1 the company is the buyer. It always gets an Italian IdFiscaleIVA
                // with its VAT number, plus its upper-cased tax code when present.
                sb.Append(Spazi(8) + "<IdFiscaleIVA>" + ac);
                sb.Append(Spazi(10) + "<IdPaese>IT</IdPaese>" + ac);
                sb.Append(Spazi(10) + "<IdCodice>" + db.DatiAzienda.PartitaIva + "</IdCodice>" + ac);
                sb.Append(Spazi(8) + "</IdFiscaleIVA>" + ac);
                if (!string.IsNullOrWhiteSpace(db.DatiAzienda.CodiceFiscale)) sb.Append(Spazi(8) + "<CodiceFiscale>" + db.DatiAzienda.CodiceFiscale.ToUpper() + "</CodiceFiscale>" + ac);

                sb.Append(Spazi(8) + "<Anagrafica>" + ac);
                if (db.DatiAzienda.PFisica)
                {
                    // Sono divisi in nome e cognome per le persone fisiche
                    sb.Append(Spazi(10) + "<Nome>" + XMLEscape(db.DatiAzienda.Nome, 60) + "</Nome>" + ac);
                    sb.Append(Spazi(10) + "<Cognome>" + XMLEscape(db.DatiAzienda.Cognome, 60) + "</Cognome>" + ac);
                }
                else
                {
                    // Unico campo per le società
                    sb.Append(Spazi(10) + "<Denominazione>" + XMLEscape((db.DatiAzienda.RagioneSociale + " " + db.DatiAzienda.RagioneSociale2).Trim(), 80) + "</Denominazione>" + ac);
                }
                sb.Append(Spazi(8) + "</Anagrafica>" + ac);
                sb.Append(Spazi(6) + "</DatiAnagrafici>" + ac);

                sb.Append(Spazi(6) + "<Sede>" + ac);
                sb.Append(Spazi(8) + "<Indirizzo>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.DatiAzienda.Indirizzo, 60), " ") + "</Indirizzo>" + ac);
                sb.Append(Spazi(8) + "<CAP>" + db.DatiAzienda.CAP + "</CAP>" + ac);
                sb.Append(Spazi(8) + "<Comune>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.DatiAzienda.Località, 60), " ") + "</Comune>" + ac);
                if (!string.IsNullOrEmpty(db.DatiAzienda.Prov)) sb.Append(Spazi(8) + "<Provincia>" + db.DatiAzienda.Prov.ToUpper() + "</Provincia>" + ac);
                sb.Append(Spazi(8) + "<Nazione>IT</Nazione>" + ac);
                sb.Append(Spazi(6) + "</Sede>" + ac);
            }

            // StabileOrganizzazione is written for either TipoAnag whenever its address is
            // non-blank, and sits inside CessionarioCommittente after Sede.
            if (!string.IsNullOrWhiteSpace(db.StabOrg_Indirizzo))
            {
                sb.Append(Spazi(6) + "<StabileOrganizzazione>" + ac);
                // Only the address is trimmed before escaping. CAP, Comune and Nazione are written
                // as stored even when empty, because only the address triggers the block.
                sb.Append(Spazi(8) + "<Indirizzo>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.StabOrg_Indirizzo.Trim(), 60), " ") + "</Indirizzo>" + ac);
                sb.Append(Spazi(8) + "<CAP>" + db.StabOrg_CAP + "</CAP>" + ac);
                sb.Append(Spazi(8) + "<Comune>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.StabOrg_Comune, 60), " ") + "</Comune>" + ac);
                if (!string.IsNullOrWhiteSpace(db.StabOrg_Provincia)) sb.Append(Spazi(8) + "<Provincia>" + db.StabOrg_Provincia.ToUpper() + "</Provincia>" + ac);
                sb.Append(Spazi(8) + "<Nazione>" + db.StabOrg_ISONazione + "</Nazione>" + ac);
                sb.Append(Spazi(6) + "</StabileOrganizzazione>" + ac);
            }

            // The fiscal representative is triggered by its VAT number. Denominazione wins when
            // filled. Otherwise Nome is optional and Cognome is always written, even when blank.
            if (!string.IsNullOrWhiteSpace(db.RapFis_PartitaIVA))
            {
                sb.Append(Spazi(6) + "<RappresentanteFiscale>" + ac);
                sb.Append(Spazi(8) + "<IdFiscaleIVA>" + ac);
                sb.Append(Spazi(10) + "<IdPaese>" + db.RapFis_ISONazione.ToUpper() + "</IdPaese>" + ac);
                sb.Append(Spazi(10) + "<IdCodice>" + db.RapFis_PartitaIVA + "</IdCodice>" + ac);
                sb.Append(Spazi(8) + "</IdFiscaleIVA>" + ac);
                if (!string.IsNullOrWhiteSpace(db.RapFis_Denominazione)) sb.Append(Spazi(8) + "<Denominazione>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.RapFis_Denominazione, 80), " ") + "</Denominazione>" + ac);
                else
                {
                    if (!string.IsNullOrWhiteSpace(db.RapFis_Nome)) sb.Append(Spazi(8) + "<Nome>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.RapFis_Nome, 60), " ") + "</Nome>" + ac);
                    sb.Append(Spazi(8) + "<Cognome>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.RapFis_Cognome, 60), " ") + "</Cognome>" + ac);
                }
                sb.Append(Spazi(6) + "</RappresentanteFiscale>" + ac);
            }



            sb.Append(Spazi(4) + "</CessionarioCommittente>" + ac);

            // TipoAnag 1 documents add SoggettoEmittente CC as the last header child, right after
            // the buyer block.
            if (db.TipoAnag == 1) sb.Append(Spazi(4) + "<SoggettoEmittente>CC</SoggettoEmittente>" + ac);
            #endregion


            // The header closes here; everything after it belongs to the single
            // FatturaElettronicaBody this method writes.
            sb.Append(Spazi(2) + "</FatturaElettronicaHeader>" + ac);










            // The body holds the general data, the line details with the VAT summary, payments and
            // attachments, in that order.
            sb.Append(Spazi(2) + "<FatturaElettronicaBody>" + ac);

            #region DATI GENERALI
            sb.Append(Spazi(4) + "<DatiGenerali>" + ac);
            sb.Append(Spazi(6) + "<DatiGeneraliDocumento>" + ac);

            // TipoDocPA and Divisa are copied unchanged. The date uses the fixed yyyy-MM-dd
            // pattern, as every date in this method does.
            sb.Append(Spazi(8) + "<TipoDocumento>" + db.TipoDocPA + "</TipoDocumento>" + ac);
            sb.Append(Spazi(8) + "<Divisa>" + db.Divisa + "</Divisa>" + ac);
            sb.Append(Spazi(8) + "<Data>" + db.DataDoc.ToString("yyyy-MM-dd") + "</Data>" + ac);
            // With TipoAnag 0, Numero is NDoc followed by Suffisso; e.g. NDoc 15 and Suffisso "/A"
            // give 15/A. With TipoAnag 1 the VAT register comes first with a slash, so RegistroIva
            // 2 gives 2/15/A.
            if (db.TipoAnag == 0)
                sb.Append(Spazi(8) + "<Numero>" + db.NDoc + db.Suffisso + "</Numero>" + ac);
            else
                sb.Append(Spazi(8) + "<Numero>" + db.RegistroIva + "/" + db.NDoc + db.Suffisso + "</Numero>" + ac);


            // A non-zero withholding amount adds DatiRitenuta. The type follows
            // DatiAzienda.PFisica: RT01 when true, RT02 when false. RitAccontoPerc is a fraction,
            // so 0.2 is multiplied to 20 before formatting. The payment reason comes from the
            // company data.
            if (db.RitAccontoImporto != 0)
            {
                sb.Append(Spazi(8) + "<DatiRitenuta>" + ac);
                sb.Append(Spazi(10) + "<TipoRitenuta>" + (db.DatiAzienda.PFisica ? "RT01" : "RT02") + "</TipoRitenuta>" + ac);
                sb.Append(Spazi(10) + "<ImportoRitenuta>" + FormattaNumero(db.RitAccontoImporto) + "</ImportoRitenuta>" + ac);
                sb.Append(Spazi(10) + "<AliquotaRitenuta>" + FormattaNumero(db.RitAccontoPerc * 100) + "</AliquotaRitenuta>" + ac);
                sb.Append(Spazi(10) + "<CausalePagamento>" + db.DatiAzienda.CausalePagamentoRitAcc + "</CausalePagamento>" + ac);
                sb.Append(Spazi(8) + "</DatiRitenuta>" + ac);
            }
            // The EnasarcoImp withholding is written only for a positive amount, with type RT04
            // and reason ZO. EnasarcoPerc is again a fraction multiplied by 100. Both withholding
            // blocks can appear together, in this order.
            if (db.EnasarcoImp > 0)
            {
                sb.Append(Spazi(8) + "<DatiRitenuta>" + ac);
                sb.Append(Spazi(10) + "<TipoRitenuta>RT04</TipoRitenuta>" + ac);
                sb.Append(Spazi(10) + "<ImportoRitenuta>" + FormattaNumero(db.EnasarcoImp) + "</ImportoRitenuta>" + ac);
                sb.Append(Spazi(10) + "<AliquotaRitenuta>" + FormattaNumero(db.EnasarcoPerc * 100) + "</AliquotaRitenuta>" + ac);
                sb.Append(Spazi(10) + "<CausalePagamento>ZO</CausalePagamento>" + ac);
                sb.Append(Spazi(8) + "</DatiRitenuta>" + ac);
            }
            // The virtual stamp block needs a non-zero taxable amount at or above
            // Sp_Bolli_ImponibileSogliaApplicazione; e.g. threshold 80 with amount 100 writes it
            // and 50 does not. The amount written is Sp_Bolli_ImportoPredefinito, not Sp_Bolli.
            if (db.Sp_Bolli_ImponibileSoggetto != 0 && db.Sp_Bolli_ImponibileSoggetto >= db.Sp_Bolli_ImponibileSogliaApplicazione)
            {
                sb.Append(Spazi(8) + "<DatiBollo>" + ac);
                sb.Append(Spazi(10) + "<BolloVirtuale>SI</BolloVirtuale>" + ac);
                sb.Append(Spazi(10) + "<ImportoBollo>" + FormattaNumero(db.Sp_Bolli_ImportoPredefinito) + "</ImportoBollo>" + ac);
                sb.Append(Spazi(8) + "</DatiBollo>" + ac);
            }
            // Gestione della cassa previdenziale
            if (db.DatiCassaPrevidenziale != null)
            {
                for (int i = 0; i < db.DatiCassaPrevidenziale.Count(); i++)
                {
                    sb.Append(Spazi(8) + "<DatiCassaPrevidenziale>" + ac);
                    sb.Append(Spazi(10) + "<TipoCassa>" + db.DatiCassaPrevidenziale[i].Testo1 + "</TipoCassa>" + ac);
                    sb.Append(Spazi(10) + "<AlCassa>" + FormattaNumero(Convert.ToDouble(db.DatiCassaPrevidenziale[i].Testo2)) + "</AlCassa>" + ac);
                    sb.Append(Spazi(10) + "<ImportoContributoCassa>" + FormattaNumero(db.DatiCassaPrevidenziale[i].Double1) + "</ImportoContributoCassa>" + ac);
                    sb.Append(Spazi(10) + "<ImponibileCassa>" + FormattaNumero(db.DatiCassaPrevidenziale[i].Double2) + "</ImponibileCassa>" + ac);
                    // Double3 is the VAT rate as a fraction; e.g. 0.22 is multiplied to 22. The
                    // nature in Testo3 is written only when non-blank.
                    sb.Append(Spazi(10) + "<AliquotaIVA>" + FormattaNumero(db.DatiCassaPrevidenziale[i].Double3 * 100) + "</AliquotaIVA>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.DatiCassaPrevidenziale[i].Testo3)) sb.Append(Spazi(10) + "<Natura>" + db.DatiCassaPrevidenziale[i].Testo3 + "</Natura>" + ac);
                    sb.Append(Spazi(8) + "</DatiCassaPrevidenziale>" + ac);
                }
            }

            // This is the document-level discount or surcharge. A positive ScontoMaggiorazioneFE
            // writes SC and a negative one MG, and the amount is always the absolute value; e.g.
            // -12.5 writes MG with 12.5.
            if (db.ScontoMaggiorazioneFE != 0)
            {
                sb.Append(Spazi(8) + "<ScontoMaggiorazione>" + ac);
                if (db.ScontoMaggiorazioneFE > 0)
                    sb.Append(Spazi(10) + "<Tipo>SC</Tipo>" + ac);
                else
                    sb.Append(Spazi(10) + "<Tipo>MG</Tipo>" + ac);
                sb.Append(Spazi(10) + "<Importo>" + FormattaNumero(Math.Abs(db.ScontoMaggiorazioneFE)) + "</Importo>" + ac);
                sb.Append(Spazi(8) + "</ScontoMaggiorazione>" + ac);
            }
            // ImportoTotaleDocumento is Totdoc as stored; nothing here recomputes it from the
            // lines or the summary.
            sb.Append(Spazi(8) + "<ImportoTotaleDocumento>" + FormattaNumero(db.Totdoc) + "</ImportoTotaleDocumento>" + ac);
            // CausVendita comes first as its own Causale element, then one Causale per CausaleFE
            // entry, each escaped with 200. CausVendita is reused later as the transport reason.
            if (!string.IsNullOrEmpty(db.CausVendita)) sb.Append(Spazi(8) + "<Causale>" + XMLEscape(db.CausVendita, 200) + "</Causale>" + ac);
            if (db.CausaleFE != null)
            {
                for (int i = 0; i < db.CausaleFE.Count(); i++)
                    sb.Append(Spazi(8) + "<Causale>" + XMLEscape(db.CausaleFE[i].Testo1, 200) + "</Causale>" + ac);
            }
            sb.Append(Spazi(6) + "</DatiGeneraliDocumento>" + ac);

            int sec_RigaAdd, sec_Riga;
            // The first pass numbers the rows that will become DettaglioLinee. A row qualifies
            // when Descrizione is non-blank and Codart is blank or does not start with %FE%TC.
            // Each qualifying row gets the next number in NRigaR. The counter then skips one
            // number for each extra line the detail loop adds after that row.
            sec_RigaAdd = 0;
            for (int i = 0; i < db.RigheDoc.Count(); i++)
                if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].Descrizione))
                    if (string.IsNullOrWhiteSpace(db.RigheDoc[i].Codart) || !db.RigheDoc[i].Codart.StartsWith("%FE%TC"))
                    {
                        // E.g. rows A plain, B with a non-zero Conai_Totale and CausRiga "R", and
                        // C plain give A=1 and B=2, with 3 kept for CONAI and 4 for the reversal,
                        // and C=5. The detail loop adds extra lines under exactly these
                        // conditions. The purchase-order and DDT references below rely on that.
                        sec_RigaAdd++;
                        db.RigheDoc[i].NRigaR = sec_RigaAdd;
                        // A CONAI line is reserved whenever Conai_Totale is non-zero, whatever its
                        // sign.
                        if (db.RigheDoc[i].Conai_Totale != 0) sec_RigaAdd++;
                        // RAEE reserves a number whenever Imp_RAEE is non-zero, as the detail loop
                        // writes the RAEE line.
                        if (db.DatiAzienda.NSerie != "00001110") if (db.RigheDoc[i].Imp_RAEE != 0) sec_RigaAdd++;
                        if (db.RigheDoc[i].CausRiga == "R" | db.RigheDoc[i].CausRiga == "I") sec_RigaAdd++;
                    }


            // Extra-data group 0 is handled before the purchase-order references, and groups 1 to
            // 4 and 6 after them. Group 5 is never passed because its entries become DatiDDT
            // below. NRigaR is already set on the rows when these calls run.
            InserisciDatiAggiuntivi2022(0, sb, db);

            // DatiOrdineAcquisto is skipped entirely for public-administration recipients.
            // Otherwise each qualifying row with a VsOrdineNumero yields one block for its own
            // line and one more for each extra line, all with the same order number, date and
            // NumItem.
            if (db.TipoSoggettoPA != TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione)
            {
                #region DATI ORDINE ACQUISTO
                for (int i = 0; i < db.RigheDoc.Count(); i++)
                    if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].Descrizione))
                        if (string.IsNullOrWhiteSpace(db.RigheDoc[i].Codart) || !db.RigheDoc[i].Codart.StartsWith("%FE%TC"))
                        {
                            if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].VsOrdineNumero))
                            {
                                sec_Riga = db.RigheDoc[i].NRigaR;
                                sb.Append(Spazi(6) + "<DatiOrdineAcquisto>" + ac);
                                sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + sec_Riga + "</RiferimentoNumeroLinea>" + ac);
                                sb.Append(Spazi(8) + "<IdDocumento>" + db.RigheDoc[i].VsOrdineNumero + "</IdDocumento>" + ac);
                                // DateTime.MinValue marks an unset order date, and the Data
                                // element is then left out. NumItem is always written from
                                // NRigaOrdine.
                                if (db.RigheDoc[i].VsOrdineData > DateTime.MinValue)
                                    sb.Append(Spazi(8) + "<Data>" + db.RigheDoc[i].VsOrdineData.ToString("yyyy-MM-dd") + "</Data>" + ac);
                                sb.Append(Spazi(8) + "<NumItem>" + db.RigheDoc[i].NRigaOrdine + "</NumItem>" + ac);
                                sb.Append(Spazi(6) + "</DatiOrdineAcquisto>" + ac);

                                if (db.RigheDoc[i].Conai_Totale != 0)
                                {
                                    sec_Riga++;
                                    sb.Append(Spazi(6) + "<DatiOrdineAcquisto>" + ac);
                                    sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + sec_Riga + "</RiferimentoNumeroLinea>" + ac);
                                    sb.Append(Spazi(8) + "<IdDocumento>" + db.RigheDoc[i].VsOrdineNumero + "</IdDocumento>" + ac);
                                    if (db.RigheDoc[i].VsOrdineData > DateTime.MinValue)
                                        sb.Append(Spazi(8) + "<Data>" + db.RigheDoc[i].VsOrdineData.ToString("yyyy-MM-dd") + "</Data>" + ac);
                                    sb.Append(Spazi(8) + "<NumItem>" + db.RigheDoc[i].NRigaOrdine + "</NumItem>" + ac);
                                    sb.Append(Spazi(6) + "</DatiOrdineAcquisto>" + ac);
                                }
                                // The RAEE reference uses the same NSerie and Imp_RAEE test as the
                                // numbering pass, so it lands on the reserved number.
                                if (db.DatiAzienda.NSerie != "00001110" && db.RigheDoc[i].Imp_RAEE != 0)
                                {
                                    sec_Riga++;
                                    sb.Append(Spazi(6) + "<DatiOrdineAcquisto>" + ac);
                                    sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + sec_Riga + "</RiferimentoNumeroLinea>" + ac);
                                    sb.Append(Spazi(8) + "<IdDocumento>" + db.RigheDoc[i].VsOrdineNumero + "</IdDocumento>" + ac);
                                    if (db.RigheDoc[i].VsOrdineData > DateTime.MinValue)
                                        sb.Append(Spazi(8) + "<Data>" + db.RigheDoc[i].VsOrdineData.ToString("yyyy-MM-dd") + "</Data>" + ac);
                                    sb.Append(Spazi(8) + "<NumItem>" + db.RigheDoc[i].NRigaOrdine + "</NumItem>" + ac);
                                    sb.Append(Spazi(6) + "</DatiOrdineAcquisto>" + ac);
                                }
                                if (db.RigheDoc[i].CausRiga == "R" | db.RigheDoc[i].CausRiga == "I")
                                {
                                    sec_Riga++;
                                    sb.Append(Spazi(6) + "<DatiOrdineAcquisto>" + ac);
                                    sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + sec_Riga + "</RiferimentoNumeroLinea>" + ac);
                                    sb.Append(Spazi(8) + "<IdDocumento>" + db.RigheDoc[i].VsOrdineNumero + "</IdDocumento>" + ac);
                                    if (db.RigheDoc[i].VsOrdineData > DateTime.MinValue)
                                        sb.Append(Spazi(8) + "<Data>" + db.RigheDoc[i].VsOrdineData.ToString("yyyy-MM-dd") + "</Data>" + ac);
                                    sb.Append(Spazi(8) + "<NumItem>" + db.RigheDoc[i].NRigaOrdine + "</NumItem>" + ac);
                                    sb.Append(Spazi(6) + "</DatiOrdineAcquisto>" + ac);
                                }
                            }
                        }
                #endregion
            }

            // The remaining extra-data groups follow the purchase-order references inside
            // DatiGenerali, in ascending code order, and group 6 is called after group 4.
            InserisciDatiAggiuntivi2022(1, sb, db);
            InserisciDatiAggiuntivi2022(2, sb, db);
            InserisciDatiAggiuntivi2022(3, sb, db);
            InserisciDatiAggiuntivi2022(4, sb, db);



            InserisciDatiAggiuntivi2022(6, sb, db);



            #region DATI DDT


            // FattureFE
            if (db.ElencoDatiAggiuntivi != null && db.ElencoDatiAggiuntivi.Where(a => a.Tipo == 5).Count() > 0)
            {
                // This is the first DDT source. When ElencoDatiAggiuntivi holds any entry of Tipo
                // 5, those entries alone produce DatiDDT and the row-level DDT fields are ignored.
                // Entries with a blank Ndocumento are skipped.
                List<DatiAggiuntivi> listagg = db.ElencoDatiAggiuntivi.Where(a => a.Tipo == 5).ToList();
                for (int i = 0; i < listagg.Count(); i++)
                {
                    if (!string.IsNullOrWhiteSpace(listagg[i].Ndocumento))
                    {
                        sb.Append(Spazi(6) + "<DatiDDT>" + ac);
                        sb.Append(Spazi(8) + "<NumeroDDT>" + XMLEscape(listagg[i].Ndocumento, 20) + "</NumeroDDT>" + ac);
                        // The DDT date is written only when it is later than DateTime.MinValue.
                        if (listagg[i].DataDocumento > DateTime.MinValue) sb.Append(Spazi(8) + "<DataDDT>" + listagg[i].DataDocumento.ToString("yyyy-MM-dd") + "</DataDDT>" + ac);

                        if (!string.IsNullOrWhiteSpace(listagg[i].RifNRiga))
                        {
                            // RifNRiga is a comma-separated list of original row numbers (NRiga).
                            // Each token that parses as an integer is looked up, and the first
                            // matching row's NRigaR is written. E.g. "3,x,5", with NRiga 3
                            // numbered 2 and NRiga 5 numbered 4, writes 2 and 4. Only the main
                            // line is referenced, never its CONAI, RAEE or reversal lines.
                            string[] rifRighe = listagg[i].RifNRiga.Split(',');
                            int rifn;
                            for (int r = 0; r < rifRighe.Count(); r++)
                                if (int.TryParse(rifRighe[r], out rifn))
                                {
                                    var righe = db.RigheDoc.Where(x => x.NRiga == Convert.ToInt32(rifRighe[r])).ToList();
                                    // A number that matches no row writes nothing, as does a row
                                    // that never got NRigaR and still holds its initial value.
                                    if (righe.Count > 0) sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + righe[0].NRigaR + "</RiferimentoNumeroLinea>" + ac);
                                }
                        }

                        sb.Append(Spazi(6) + "</DatiDDT>" + ac);
                    }


                }
            }
            else
            {
                // Da altri punti
                var ddts = db.RigheDoc.Where(a => !string.IsNullOrEmpty(a.TipoDDT)).GroupBy(a => a.NDdt).OrderBy(g => g.Key).
                        Select(g => new { NDdt = g.Key, TipoDDT = g.First().TipoDDT, IdDDT = g.First().IdDDT, DataDDT = g.First().DataDDT }).ToList();


                // This is the second DDT source. Rows with a non-empty TipoDDT are grouped by NDdt
                // in ascending key order, and each group takes TipoDDT and DataDDT from its first
                // row. Groups whose TipoDDT starts with BI are not written.
                foreach (var ddt in ddts)
                {
                    if (!ddt.TipoDDT.StartsWith("BI"))
                    {
                        sb.Append(Spazi(6) + "<DatiDDT>" + ac);
                        sb.Append(Spazi(8) + "<NumeroDDT>" + ddt.NDdt + "</NumeroDDT>" + ac);
                        // DataDDT is written unconditionally here, unlike on the Tipo 5 path,
                        // which skips DateTime.MinValue.
                        sb.Append(Spazi(8) + "<DataDDT>" + ddt.DataDDT.ToString("yyyy-MM-dd") + "</DataDDT>" + ac);

                        // Line references are added only when there is more than one group; a
                        // single DDT carries just its number and date. The count includes the
                        // groups skipped for BI, so one written DDT next to one BI group still
                        // gets references.
                        if (ddts.Count > 1)
                        {
                            // Only rows that also became detail lines are referenced, under the
                            // same qualification as the numbering pass, so every number written
                            // here exists.
                            var righeDdt = db.RigheDoc.Where(p => p.NDdt == ddt.NDdt && !string.IsNullOrWhiteSpace(p.Descrizione) && (string.IsNullOrWhiteSpace(p.Codart) || !p.Codart.StartsWith("%FE%TC"))).ToList();
                            foreach (var Riga in righeDdt)
                            {
                                // RiferimentoNumeroLinea di versioni precedenti
                                sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + Riga.NRigaR + "</RiferimentoNumeroLinea>" + ac);

                                // snRiga walks the extra lines that follow the row in numbering
                                // order; e.g. NRigaR 7 with RAEE and a reversal references 7, 8
                                // and 9.
                                int snRiga = Riga.NRigaR;
                                if (Riga.Conai_Totale != 0)
                                {
                                    snRiga++;
                                    sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + snRiga + "</RiferimentoNumeroLinea>" + ac);
                                }
                                if (db.DatiAzienda.NSerie != "00001110") if (Riga.Imp_RAEE != 0)
                                    {
                                        snRiga++;
                                        sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + snRiga + "</RiferimentoNumeroLinea>" + ac);
                                    }
                                if (Riga.CausRiga == "R" | Riga.CausRiga == "I")
                                {
                                    snRiga++;
                                    sb.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + snRiga + "</RiferimentoNumeroLinea>" + ac);
                                }
                            }
                        }
                        sb.Append(Spazi(6) + "</DatiDDT>" + ac);
                    }
                }
            }

            #endregion

            #region DATI TRASPORTO
            // DatiTrasporto is written only when TipoFattura is 2, and it is the last child of
            // DatiGenerali.
            if (db.TipoFattura == 2)
            {
                sb.Append(Spazi(6) + "<DatiTrasporto>" + ac);
                // The carrier block depends on the carrier's name. Its country code and VAT number
                // are written as stored even when empty, and its tax code is optional and
                // upper-cased.
                if (!string.IsNullOrWhiteSpace(db.RagSocVettore))
                {
                    sb.Append(Spazi(8) + "<DatiAnagraficiVettore>" + ac);
                    sb.Append(Spazi(10) + "<IdFiscaleIVA>" + ac);
                    sb.Append(Spazi(12) + "<IdPaese>" + db.Vett_ISO + "</IdPaese>" + ac);
                    sb.Append(Spazi(12) + "<IdCodice>" + db.PIvaVettore + "</IdCodice>" + ac);
                    sb.Append(Spazi(10) + "</IdFiscaleIVA>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.CodFiscVettore)) sb.Append(Spazi(10) + "<CodiceFiscale>" + db.CodFiscVettore.ToUpper() + "</CodiceFiscale>" + ac);
                    sb.Append(Spazi(10) + "<Anagrafica>" + ac);
                    sb.Append(Spazi(12) + "<Denominazione>" + XMLEscape(db.RagSocVettore, 80) + "</Denominazione>" + ac);
                    sb.Append(Spazi(10) + "</Anagrafica>" + ac);
                    sb.Append(Spazi(8) + "</DatiAnagraficiVettore>" + ac);
                }
                // CausVendita is reused as the transport reason, so the same text can appear both
                // as Causale and as CausaleTrasporto, escaped with 200 and 100 respectively.
                if (!string.IsNullOrWhiteSpace(db.CausVendita)) sb.Append(Spazi(8) + "<CausaleTrasporto>" + XMLEscape(db.CausVendita, 100) + "</CausaleTrasporto>" + ac);
                if (db.Ncolli != 0) sb.Append(Spazi(8) + "<NumeroColli>" + db.Ncolli + "</NumeroColli>" + ac);
                if (!string.IsNullOrWhiteSpace(db.Aspetto)) sb.Append(Spazi(8) + "<Descrizione>" + db.Aspetto + "</Descrizione>" + ac);
                // The weight block needs at least one non-zero weight, and each weight that is
                // zero is left out.
                if (db.PesoTotale != 0 || db.PesoNetto != 0)
                {
                    // If either weight exceeds 9999.99, both are converted to tonnes by dividing
                    // by 1000 and rounding to two decimals away from zero. E.g. PesoTotale
                    // 12345.678 with PesoNetto 800 gives t, 12.35 and 0.8. Otherwise the unit is
                    // kg and the same rounding applies.
                    if (db.PesoNetto > 9999.99 || db.PesoTotale > 9999.99)
                    {
                        sb.Append(Spazi(8) + "<UnitaMisuraPeso>t</UnitaMisuraPeso>" + ac);
                        if (db.PesoTotale != 0) sb.Append(Spazi(8) + "<PesoLordo>" + FormattaNumero(Math.Round(db.PesoTotale / 1000, 2, MidpointRounding.AwayFromZero)) + "</PesoLordo>" + ac);
                        if (db.PesoNetto != 0) sb.Append(Spazi(8) + "<PesoNetto>" + FormattaNumero(Math.Round(db.PesoNetto / 1000, 2, MidpointRounding.AwayFromZero)) + "</PesoNetto>" + ac);
                    }
                    else
                    {
                        sb.Append(Spazi(8) + "<UnitaMisuraPeso>kg</UnitaMisuraPeso>" + ac);
                        if (db.PesoTotale != 0) sb.Append(Spazi(8) + "<PesoLordo>" + FormattaNumero(Math.Round(db.PesoTotale, 2, MidpointRounding.AwayFromZero)) + "</PesoLordo>" + ac);
                        if (db.PesoNetto != 0) sb.Append(Spazi(8) + "<PesoNetto>" + FormattaNumero(Math.Round(db.PesoNetto, 2, MidpointRounding.AwayFromZero)) + "</PesoNetto>" + ac);
                    }
                }
                // IndirizzoResa is written when Sped_RS is non-blank, but Sped_RS itself is not
                // written. The address, optional house number, CAP (00000 outside IT), town,
                // optional province and country follow.
                if (!string.IsNullOrWhiteSpace(db.Sped_RS))
                {
                    sb.Append(Spazi(8) + "<IndirizzoResa>" + ac);
                    sb.Append(Spazi(10) + "<Indirizzo>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Sped_Ind, 60), " ") + "</Indirizzo>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.Sped_NumCivico)) sb.Append(Spazi(10) + "<NumeroCivico>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Sped_NumCivico, 8), " ") + "</NumeroCivico>" + ac);
                    if (db.Sped_ISONazione == "IT")
                        sb.Append(Spazi(10) + "<CAP>" + db.Sped_CAP + "</CAP>" + ac);
                    else
                        sb.Append(Spazi(10) + "<CAP>00000</CAP>" + ac);
                    sb.Append(Spazi(10) + "<Comune>" + u.ReplaceNonBasicLatinAndSupplement(XMLEscape(db.Sped_Località, 60), " ") + "</Comune>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.Sped_Pr)) sb.Append(Spazi(10) + "<Provincia>" + db.Sped_Pr.ToUpper() + "</Provincia>" + ac);
                    sb.Append(Spazi(10) + "<Nazione>" + db.Sped_ISONazione + "</Nazione>" + ac);
                    sb.Append(Spazi(8) + "</IndirizzoResa>" + ac);
                }

                sb.Append(Spazi(6) + "</DatiTrasporto>" + ac);
            }
            #endregion

            sb.Append(Spazi(4) + "</DatiGenerali>" + ac);
            #endregion








            #region DATI BENI/SERVIZI
            // DatiBeniServizi starts with one DettaglioLinee per qualifying row plus its extra
            // lines. Foot discounts, expenses and text lines follow, then the VAT summary.
            sb.Append(Spazi(4) + "<DatiBeniServizi>" + ac);

            #region RIGHE
            // sec_RigaAdd is reset and then set from each row's NRigaR before it is incremented
            // for that row's extra lines. It thus always holds the last line number written, and
            // the trailing lines continue from it.
            sec_RigaAdd = 0;
            // This flag stops the declarations of intent from repeating once
            // NoteIntentoSoloSuPrimaRiga has placed them on the first N3.5 row.
            bool NoteIntentoInseritoSuUnaRigaSoltanto = false;
            for (int i = 0; i < db.RigheDoc.Count(); i++)
                if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].Descrizione) && (string.IsNullOrWhiteSpace(db.RigheDoc[i].Codart) || !db.RigheDoc[i].Codart.StartsWith("%FE%TC")))
                {
                    sec_RigaAdd = db.RigheDoc[i].NRigaR;
                    sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                    sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                    // Rows with CausRiga S or O are typed AB and, further down, get a single 100%
                    // discount instead of their own discounts.
                    if (db.RigheDoc[i].CausRiga == "S" || db.RigheDoc[i].CausRiga == "O") sb.Append(Spazi(8) + "<TipoCessionePrestazione>AB</TipoCessionePrestazione>" + ac);
                    // Each CodiciArticolo entry becomes a CodiceArticolo element. Testo1 is an
                    // optional type. Testo2 has its characters replaced with an empty string and
                    // is then escaped, the reverse of the address order.
                    if (db.RigheDoc[i].CodiciArticolo != null)
                    {
                        for (int k = 0; k < db.RigheDoc[i].CodiciArticolo.Count(); k++)
                        {
                            sb.Append(Spazi(8) + "<CodiceArticolo>" + ac);
                            if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].CodiciArticolo[k].Testo1)) sb.Append(Spazi(10) + "<CodiceTipo>" + db.RigheDoc[i].CodiciArticolo[k].Testo1 + "</CodiceTipo>" + ac);
                            sb.Append(Spazi(10) + "<CodiceValore>" + XMLEscape(u.ReplaceNonBasicLatinAndSupplement(db.RigheDoc[i].CodiciArticolo[k].Testo2, ""), 35) + "</CodiceValore>" + ac);
                            sb.Append(Spazi(8) + "</CodiceArticolo>" + ac);
                        }
                    }
                    // Descrizione is cleaned with a space replacement first and escaped with 1000
                    // afterwards.
                    sb.Append(Spazi(8) + "<Descrizione>" + XMLEscape(u.ReplaceNonBasicLatinAndSupplement(db.RigheDoc[i].Descrizione, " "), 1000) + "</Descrizione>" + ac);
                    // Quantita is always written, even when zero. UnitaMisura uses
                    // ReplaceNonBasicLatin, not the Supplement variant, and is skipped when blank.
                    // The period dates appear only when later than MinValue.
                    sb.Append(Spazi(8) + "<Quantita>" + FormattaNumero(db.RigheDoc[i].Quantità) + "</Quantita>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].Um)) sb.Append(Spazi(8) + "<UnitaMisura>" + u.ReplaceNonBasicLatin(db.RigheDoc[i].Um, " ") + "</UnitaMisura>" + ac);
                    if (db.RigheDoc[i].DataInizioServizio > DateTime.MinValue) sb.Append(Spazi(8) + "<DataInizioPeriodo>" + db.RigheDoc[i].DataInizioServizio.ToString("yyyy-MM-dd") + "</DataInizioPeriodo>" + ac);
                    if (db.RigheDoc[i].DataFineServizio > DateTime.MinValue) sb.Append(Spazi(8) + "<DataFinePeriodo>" + db.RigheDoc[i].DataFineServizio.ToString("yyyy-MM-dd") + "</DataFinePeriodo>" + ac);
                    // PrezzoUnitario is the row's Importo as stored, and PrezzoTotale below is
                    // Totriga. Neither is recomputed from quantity and discounts here.
                    sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(db.RigheDoc[i].Importo) + "</PrezzoUnitario>" + ac);
                    if (db.RigheDoc[i].CausRiga == "S" || db.RigheDoc[i].CausRiga == "O")
                    {
                        sb.Append(Spazi(8) + "<ScontoMaggiorazione>" + ac);
                        sb.Append(Spazi(10) + "<Tipo>SC</Tipo>" + ac);
                        sb.Append(Spazi(10) + "<Percentuale>" + FormattaNumero(100) + "</Percentuale>" + ac);
                        sb.Append(Spazi(8) + "</ScontoMaggiorazione>" + ac);
                    }
                    else
                    {
                        // Row discounts are written only when both quantity and price are
                        // non-zero. Each non-zero Sconto1 to Sconto6 becomes its own block in that
                        // order. The sign chooses SC or MG, and the fraction becomes a percentage
                        // rounded to two decimals: 0.125 gives SC 12.5, -0.05 gives MG 5.
                        if (db.RigheDoc[i].Quantità != 0 && db.RigheDoc[i].Importo != 0)
                        {
                            if (db.RigheDoc[i].Sconto1 != 0)
                            {
                                sb.Append(Spazi(8) + "<ScontoMaggiorazione>" + ac);
                                sb.Append(Spazi(10) + "<Tipo>" + (db.RigheDoc[i].Sconto1 > 0 ? "SC" : "MG") + "</Tipo>" + ac);
                                sb.Append(Spazi(10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto1) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + ac);
                                sb.Append(Spazi(8) + "</ScontoMaggiorazione>" + ac);
                            }
                            if (db.RigheDoc[i].Sconto2 != 0)
                            {
                                sb.Append(Spazi(8) + "<ScontoMaggiorazione>" + ac);
                                sb.Append(Spazi(10) + "<Tipo>" + (db.RigheDoc[i].Sconto2 > 0 ? "SC" : "MG") + "</Tipo>" + ac);
                                sb.Append(Spazi(10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto2) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + ac);
                                sb.Append(Spazi(8) + "</ScontoMaggiorazione>" + ac);
                            }
                            if (db.RigheDoc[i].Sconto3 != 0)
                            {
                                sb.Append(Spazi(8) + "<ScontoMaggiorazione>" + ac);
                                sb.Append(Spazi(10) + "<Tipo>" + (db.RigheDoc[i].Sconto3 > 0 ? "SC" : "MG") + "</Tipo>" + ac);
                                sb.Append(Spazi(10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto3) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + ac);
                                sb.Append(Spazi(8) + "</ScontoMaggiorazione>" + ac);
                            }
                            if (db.RigheDoc[i].Sconto4 != 0)
                            {
                                sb.Append(Spazi(8) + "<ScontoMaggiorazione>" + ac);
                                sb.Append(Spazi(10) + "<Tipo>" + (db.RigheDoc[i].Sconto4 > 0 ? "SC" : "MG") + "</Tipo>" + ac);
                                sb.Append(Spazi(10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto4) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + ac);
                                sb.Append(Spazi(8) + "</ScontoMaggiorazione>" + ac);
                            }
                            if (db.RigheDoc[i].Sconto5 != 0)
                            {
                                sb.Append(Spazi(8) + "<ScontoMaggiorazione>" + ac);
                                sb.Append(Spazi(10) + "<Tipo>" + (db.RigheDoc[i].Sconto5 > 0 ? "SC" : "MG") + "</Tipo>" + ac);
                                sb.Append(Spazi(10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto5) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + ac);
                                sb.Append(Spazi(8) + "</ScontoMaggiorazione>" + ac);
                            }
                            if (db.RigheDoc[i].Sconto6 != 0)
                            {
                                sb.Append(Spazi(8) + "<ScontoMaggiorazione>" + ac);
                                sb.Append(Spazi(10) + "<Tipo>" + (db.RigheDoc[i].Sconto6 > 0 ? "SC" : "MG") + "</Tipo>" + ac);
                                sb.Append(Spazi(10) + "<Percentuale>" + FormattaNumero(Math.Round(Math.Abs(db.RigheDoc[i].Sconto6) * 100, 2, MidpointRounding.AwayFromZero)) + "</Percentuale>" + ac);
                                sb.Append(Spazi(8) + "</ScontoMaggiorazione>" + ac);
                            }
                        }
                    }
                    sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(db.RigheDoc[i].Totriga) + "</PrezzoTotale>" + ac);
                    // A zero-total row keeps its own rate and nature only when its Codiva appears
                    // among AliquoteIvaDoc. Otherwise it takes those of the first summary entry.
                    // Ritenuta SI is never written on zero-total rows.
                    if (db.RigheDoc[i].Totriga == 0)
                    {
                        if (db.AliquoteIvaDoc.Where(ali => ali.CodIva == db.RigheDoc[i].Codiva).Count() > 0)
                        {
                            sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.RigheDoc[i].Aliquota * 100) + "</AliquotaIVA>" + ac);
                            if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.RigheDoc[i].NaturaPA + "</Natura>" + ac);
                        }
                        else
                        {
                            sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + ac);
                            if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + ac);
                        }
                    }
                    else
                    {
                        sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.RigheDoc[i].Aliquota * 100) + "</AliquotaIVA>" + ac);
                        // Ritenuta SI is written only when the row is flagged SoggettoRi and the
                        // document carries a non-zero withholding amount, the same amount that
                        // triggers DatiRitenuta above.
                        if (db.RigheDoc[i].SoggettoRi && db.RitAccontoImporto != 0) sb.Append(Spazi(8) + "<Ritenuta>SI</Ritenuta>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.RigheDoc[i].NaturaPA + "</Natura>" + ac);
                    }

                    // The row-level administration reference is escaped with 20, as the
                    // seller-level one is.
                    if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].FEL_RiferimentiAmministrazione)) sb.Append(Spazi(8) + "<RiferimentoAmministrazione>" + XMLEscape(db.RigheDoc[i].FEL_RiferimentiAmministrazione, 20) + "</RiferimentoAmministrazione>" + ac);

                    if (db.Dichiarazioni_Intento != null)
                    {
                        // Declarations of intent go on rows whose NaturaPA is exactly N3.5. Each
                        // declaration becomes an INTENTO entry, with Testo1 as the reference and
                        // Data1 as the date when set. With NoteIntentoSoloSuPrimaRiga only the
                        // first such row gets them; otherwise every N3.5 row repeats the full
                        // list.
                        if (db.RigheDoc[i].NaturaPA == "N3.5" && !NoteIntentoInseritoSuUnaRigaSoltanto)
                        {
                            // Dichiarazioni di intento
                            if (db.NoteIntentoSoloSuPrimaRiga) NoteIntentoInseritoSuUnaRigaSoltanto = true;
                            for (int p = 0; p < db.Dichiarazioni_Intento.Count(); p++)
                            {
                                sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                                sb.Append(Spazi(10) + "<TipoDato>INTENTO</TipoDato>" + ac);
                                sb.Append(Spazi(10) + "<RiferimentoTesto>" + XMLEscape(db.Dichiarazioni_Intento[p].Testo1, 60) + "</RiferimentoTesto>" + ac);
                                if (db.Dichiarazioni_Intento[p].Data1 > DateTime.MinValue)
                                    sb.Append(Spazi(10) + "<RiferimentoData>" + db.Dichiarazioni_Intento[p].Data1.ToString("yyyy-MM-dd") + "</RiferimentoData>" + ac);
                                sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                            }
                        }
                    }


                    if (db.RigheDoc[i].FEL_AltriDatiGestionali != null)
                    {
                        // These are the custom per-row data. Testo1 is always the type. Testo2,
                        // Double1 and Data1 are optional and are skipped when blank, zero or
                        // MinValue.
                        for (int p = 0; p < db.RigheDoc[i].FEL_AltriDatiGestionali.Count(); p++)
                        {
                            sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                            sb.Append(Spazi(10) + "<TipoDato>" + XMLEscape(db.RigheDoc[i].FEL_AltriDatiGestionali[p].Testo1, 10) + "</TipoDato>" + ac);
                            if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].FEL_AltriDatiGestionali[p].Testo2)) sb.Append(Spazi(10) + "<RiferimentoTesto>" + XMLEscape(db.RigheDoc[i].FEL_AltriDatiGestionali[p].Testo2, 60) + "</RiferimentoTesto>" + ac);
                            if (db.RigheDoc[i].FEL_AltriDatiGestionali[p].Double1 != 0) sb.Append(Spazi(10) + "<RiferimentoNumero>" + FormattaNumero(db.RigheDoc[i].FEL_AltriDatiGestionali[p].Double1) + "</RiferimentoNumero>" + ac);
                            if (db.RigheDoc[i].FEL_AltriDatiGestionali[p].Data1 > DateTime.MinValue)
                                sb.Append(Spazi(10) + "<RiferimentoData>" + db.RigheDoc[i].FEL_AltriDatiGestionali[p].Data1.ToString("yyyy-MM-dd") + "</RiferimentoData>" + ac);
                            sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                        }
                    }

                    // Zero-total S or O rows get an AswTRiga marker. S writes the row's DesIva for
                    // Agricola rows and a fixed "Sconto merce" text otherwise, and O writes
                    // "Omaggio".
                    if (db.RigheDoc[i].Totriga == 0 && (db.RigheDoc[i].CausRiga == "S" || db.RigheDoc[i].CausRiga == "O"))
                    {
                        // Altri dati gestionali - omaggio e sconto merce
                        sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                        sb.Append(Spazi(10) + "<TipoDato>AswTRiga</TipoDato>" + ac);
                        if (db.RigheDoc[i].CausRiga == "S")
                            if (db.RigheDoc[i].Agricola)
                                sb.Append(Spazi(10) + "<RiferimentoTesto>" + u.ReplaceNonBasicLatin(db.RigheDoc[i].DesIva, " ") + "</RiferimentoTesto>" + ac);
                            else
                                sb.Append(Spazi(10) + "<RiferimentoTesto>Sconto merce #SM#</RiferimentoTesto>" + ac);
                        else if (db.RigheDoc[i].CausRiga == "O")
                            sb.Append(Spazi(10) + "<RiferimentoTesto>Omaggio</RiferimentoTesto>" + ac);
                        else
                            sb.Append(Spazi(10) + "<RiferimentoTesto>Descrittivo #DE#</RiferimentoTesto>" + ac);
                        sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                    }
                    if (db.RigheDoc[i].CausRiga == "M" || db.RigheDoc[i].CausRiga == "V" || db.RigheDoc[i].CausRiga == "R" || db.RigheDoc[i].CausRiga == "I")
                    {
                        sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                        sb.Append(Spazi(10) + "<TipoDato>AswTRiga</TipoDato>" + ac);
                        if (db.RigheDoc[i].CausRiga == "M" || db.RigheDoc[i].CausRiga == "R")
                            sb.Append(Spazi(10) + "<RiferimentoTesto>Omaggio con rivalsa #OC#</RiferimentoTesto>" + ac);
                        else
                            sb.Append(Spazi(10) + "<RiferimentoTesto>Omaggio senza rivalsa #OS#</RiferimentoTesto>" + ac);
                        sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                    }


                    // A lot code adds AswLottSca with the row quantity as the number and, when
                    // set, the expiry date.
                    if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].CodiceLotto))
                    {
                        sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                        sb.Append(Spazi(10) + "<TipoDato>AswLottSca</TipoDato>" + ac);
                        sb.Append(Spazi(10) + "<RiferimentoTesto>" + db.RigheDoc[i].CodiceLotto + "</RiferimentoTesto>" + ac);
                        sb.Append(Spazi(10) + "<RiferimentoNumero>" + FormattaNumero(db.RigheDoc[i].Quantità) + "</RiferimentoNumero>" + ac);
                        if (db.RigheDoc[i].ScadenzaLotto > DateTime.MinValue)
                            sb.Append(Spazi(10) + "<RiferimentoData>" + db.RigheDoc[i].ScadenzaLotto.ToString("yyyy-MM-dd") + "</RiferimentoData>" + ac);
                        sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                    }

                    sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);

                    // The CONAI extra line is numbered right after the row and typed AC. Quantity
                    // is the absolute subject weight, the price is per ton, and the total is
                    // Conai_Totale as stored. For one NSerie value the rate is fixed at 22 with no
                    // Natura; otherwise the row's rate and nature apply.
                    if (db.RigheDoc[i].Conai_Totale != 0)
                    {
                        sec_RigaAdd++;
                        sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                        sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                        sb.Append(Spazi(8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + ac);
                        sb.Append(Spazi(8) + "<Descrizione>Contributo Ambientale CONAI</Descrizione>" + ac);
                        sb.Append(Spazi(8) + "<Quantita>" + FormattaNumero(Math.Abs(db.RigheDoc[i].Conai_PesoTonSoggetto)) + "</Quantita>" + ac);
                        sb.Append(Spazi(8) + "<UnitaMisura>" + db.RigheDoc[i].Conai_UM + "</UnitaMisura>" + ac);
                        sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(db.RigheDoc[i].Conai_ImportoTon) + "</PrezzoUnitario>" + ac);
                        sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(db.RigheDoc[i].Conai_Totale) + "</PrezzoTotale>" + ac);
                        if (db.DatiAzienda.NSerie == "00003301")
                        {
                            sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(22) + "</AliquotaIVA>" + ac);
                        }
                        else {
                            sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.RigheDoc[i].Aliquota * 100) + "</AliquotaIVA>" + ac);
                            if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.RigheDoc[i].NaturaPA + "</Natura>" + ac);
                        }
                        sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                        sb.Append(Spazi(10) + "<TipoDato>AswSpAcces</TipoDato>" + ac);
                        // The CONAI description is prefixed with the #SP09# marker, cleaned with
                        // ReplaceNonBasicLatin and escaped with 60.
                        sb.Append(Spazi(10) + "<RiferimentoTesto>" + XMLEscape(u.ReplaceNonBasicLatin("Contributo CONAI #SP09# " + db.RigheDoc[i].Conai_Descrizione, " "), 60) + "</RiferimentoTesto>" + ac);
                        sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                        sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                    }

                    // The RAEE line is skipped for one NSerie value, as in the numbering pass.
                    // Quantity and rate come from the row, and the total is Imp_RAEE times
                    // quantity; e.g. 2.5 per unit over 4 units gives 10.
                    if (db.DatiAzienda.NSerie != "00001110")
                    {
                        if (db.RigheDoc[i].Imp_RAEE != 0)
                        {
                            sec_RigaAdd++;
                            sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                            sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                            sb.Append(Spazi(8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + ac);
                            sb.Append(Spazi(8) + "<Descrizione>Contributo RAEE</Descrizione>" + ac);
                            sb.Append(Spazi(8) + "<Quantita>" + FormattaNumero(db.RigheDoc[i].Quantità) + "</Quantita>" + ac);
                            sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(db.RigheDoc[i].Imp_RAEE) + "</PrezzoUnitario>" + ac);
                            sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(db.RigheDoc[i].Imp_RAEE * db.RigheDoc[i].Quantità) + "</PrezzoTotale>" + ac);
                            sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.RigheDoc[i].Aliquota * 100) + "</AliquotaIVA>" + ac);
                            if (!string.IsNullOrWhiteSpace(db.RigheDoc[i].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.RigheDoc[i].NaturaPA + "</Natura>" + ac);
                            sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                            sb.Append(Spazi(10) + "<TipoDato>AswSpAcces</TipoDato>" + ac);
                            sb.Append(Spazi(10) + "<RiferimentoTesto>Contributo RAEE #SP10#</RiferimentoTesto>" + ac);
                            sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                            sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                        }
                    }

                    // Aggiunta riga per lo storno di omaggio (se viene chiesto)
                    if (db.RigheDoc[i].CausRiga == "R" || db.RigheDoc[i].CausRiga == "I")
                    {
                        sec_RigaAdd++;
                        sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                        sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                        sb.Append(Spazi(8) + "<TipoCessionePrestazione>AB</TipoCessionePrestazione>" + ac);
                        // The description names the gift line that is reversed.
                        sb.Append(Spazi(8) + "<Descrizione>STORNO OMAGGIO RIGA " + db.RigheDoc[i].NRigaR + "</Descrizione>" + ac);
                        sb.Append(Spazi(8) + "<Quantita>1.00</Quantita>" + ac);
                        if (db.RigheDoc[i].CausRiga == "I")
                        {
                            sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero((-db.RigheDoc[i].Totriga - db.RigheDoc[i].Conai_Totale) * (1 + db.RigheDoc[i].Aliquota)) + "</PrezzoUnitario>" + ac);
                            sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero((-db.RigheDoc[i].Totriga - db.RigheDoc[i].Conai_Totale) * (1 + db.RigheDoc[i].Aliquota)) + "</PrezzoTotale>" + ac);
                        }
                        else
                        {
                            sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(-db.RigheDoc[i].Totriga - db.RigheDoc[i].Conai_Totale) + "</PrezzoUnitario>" + ac);
                            sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(-db.RigheDoc[i].Totriga - db.RigheDoc[i].Conai_Totale) + "</PrezzoTotale>" + ac);
                        }
                        // The reversal always carries rate 0. Its Natura is N2.2 when the row has
                        // a positive rate, and the row's own nature otherwise.
                        sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(0) + "</AliquotaIVA>" + ac);
                        sb.Append(Spazi(8) + "<Natura>" + (db.RigheDoc[i].Aliquota > 0 ? "N2.2" : db.RigheDoc[i].NaturaPA) + "</Natura>" + ac);
                        sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                        sb.Append(Spazi(10) + "<TipoDato>AswTRiga</TipoDato>" + ac);
                        sb.Append(Spazi(10) + "<RiferimentoTesto>Storno omaggio #SO#</RiferimentoTesto>" + ac);
                        sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                        sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                    }
                }
            #endregion

            // Righe sconti a calce
            for (int i = 0; i < db.AliquoteIvaDoc.Count(); i++)
            {
                // Foot discounts produce one line per VAT summary entry with a non-zero
                // ScontoCalce, numbered after all row lines. The price is negated: ScontoCalce 15
                // writes SCONTI CALCE at -15, and -15 writes MAGGIORAZIONI at 15. The type stays
                // SC either way, and no Quantita is written.
                if (db.AliquoteIvaDoc[i].ScontoCalce != 0)
                {
                    sec_RigaAdd++;
                    sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                    sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                    sb.Append(Spazi(8) + "<TipoCessionePrestazione>SC</TipoCessionePrestazione>" + ac);
                    if (db.AliquoteIvaDoc[i].ScontoCalce > 0)
                    {
                        sb.Append(Spazi(8) + "<Descrizione>SCONTI CALCE</Descrizione>" + ac);
                    }
                    else
                    {
                        sb.Append(Spazi(8) + "<Descrizione>MAGGIORAZIONI</Descrizione>" + ac);
                    }
                    sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(-db.AliquoteIvaDoc[i].ScontoCalce) + "</PrezzoUnitario>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(-db.AliquoteIvaDoc[i].ScontoCalce) + "</PrezzoTotale>" + ac);
                    sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[i].Aliquota * 100) + "</AliquotaIVA>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[i].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.AliquoteIvaDoc[i].NaturaPA + "</Natura>" + ac);
                    sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                    sb.Append(Spazi(10) + "<TipoDato>AswTRiga</TipoDato>" + ac);
                    sb.Append(Spazi(10) + "<RiferimentoTesto>Riga sconto #SC#</RiferimentoTesto>" + ac);
                    sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                    sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                }
            }

            // Righe spese accessorie (uno alla volta)
            if (db.Sp_Incasso != 0)
            {
                #region SP Incasso
                // Each expense line follows one pattern: the next number, type AC, a description,
                // the amount as both unit and total price, its own rate and optional nature, and
                // an AswSpAcces marker with a code per expense. The order of the blocks (incasso,
                // bolli, stamp note, trasporto, altro1, altro2) fixes their numbers.
                sec_RigaAdd++;
                sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                sb.Append(Spazi(8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + ac);
                sb.Append(Spazi(8) + "<Descrizione>SPESE INCASSO</Descrizione>" + ac);
                sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Incasso) + "</PrezzoUnitario>" + ac);
                sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Incasso) + "</PrezzoTotale>" + ac);
                sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.Sp_Incasso_Aliquota * 100) + "</AliquotaIVA>" + ac);
                if (!string.IsNullOrWhiteSpace(db.Sp_Incasso_Natura)) sb.Append(Spazi(8) + "<Natura>" + db.Sp_Incasso_Natura + "</Natura>" + ac);
                sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                sb.Append(Spazi(10) + "<TipoDato>AswSpAcces</TipoDato>" + ac);
                sb.Append(Spazi(10) + "<RiferimentoTesto>Spese incasso #SP01#</RiferimentoTesto>" + ac);
                sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                #endregion
            }
            if (db.Sp_Bolli != 0)
            {
                #region SP Bolli
                sec_RigaAdd++;
                sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                sb.Append(Spazi(8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + ac);
                sb.Append(Spazi(8) + "<Descrizione>SPESE BOLLI</Descrizione>" + ac);
                sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Bolli) + "</PrezzoUnitario>" + ac);
                sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Bolli) + "</PrezzoTotale>" + ac);
                // Stamp expenses are always written at rate 0.00, and only their nature comes from
                // the data.
                sb.Append(Spazi(8) + "<AliquotaIVA>0.00</AliquotaIVA>" + ac);
                if (!string.IsNullOrWhiteSpace(db.Sp_Bolli_Natura)) sb.Append(Spazi(8) + "<Natura>" + db.Sp_Bolli_Natura + "</Natura>" + ac);
                sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                sb.Append(Spazi(10) + "<TipoDato>AswSpAcces</TipoDato>" + ac);
                sb.Append(Spazi(10) + "<RiferimentoTesto>Spese bolli #SP02#</RiferimentoTesto>" + ac);
                sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                #endregion
            }

            // This is the stamp-duty statement line: zero-priced, at the first summary entry's
            // rate, and without type or quantity. It is skipped for one NSerie value and needs a
            // non-zero amount whose absolute value reaches the threshold. The DatiBollo block
            // above compares the signed amount.
            if (db.DatiAzienda.NSerie != "00001281")
                if (Math.Abs(db.Sp_Bolli_ImponibileSoggetto) >= db.Sp_Bolli_ImponibileSogliaApplicazione)
                    if (db.Sp_Bolli_ImponibileSoggetto != 0)
                    {
                        sec_RigaAdd++;
                        sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                        sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                        sb.Append(Spazi(8) + "<Descrizione>Assolvimento dell'imposta di bollo ai sensi dell'articolo 6, comma 2, del Dm 17 giugno 2014</Descrizione>" + ac);
                        sb.Append(Spazi(8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + ac);
                        sb.Append(Spazi(8) + "<PrezzoTotale>0.00</PrezzoTotale>" + ac);
                        sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + ac);
                        sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                    }

            if (db.Sp_Trasporto != 0)
            {
                #region SP Trasporto
                sec_RigaAdd++;
                sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                sb.Append(Spazi(8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + ac);
                sb.Append(Spazi(8) + "<Descrizione>SPESE TRASPORTO</Descrizione>" + ac);
                sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Trasporto) + "</PrezzoUnitario>" + ac);
                sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Trasporto) + "</PrezzoTotale>" + ac);
                sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.Sp_Trasporto_Aliquota * 100) + "</AliquotaIVA>" + ac);
                if (!string.IsNullOrWhiteSpace(db.Sp_Trasporto_Natura)) sb.Append(Spazi(8) + "<Natura>" + db.Sp_Trasporto_Natura + "</Natura>" + ac);
                sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                sb.Append(Spazi(10) + "<TipoDato>AswSpAcces</TipoDato>" + ac);
                sb.Append(Spazi(10) + "<RiferimentoTesto>Spese trasporto #SP03#</RiferimentoTesto>" + ac);
                sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                #endregion
            }
            if (db.Sp_Altro1 != 0)
            {
                #region SP ALTRO1
                sec_RigaAdd++;
                sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                sb.Append(Spazi(8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + ac);
                // Descrizione uses the free text escaped with 1000. RiferimentoTesto escapes the
                // same text with 53 and appends the seven-character suffix " #SP99#".
                sb.Append(Spazi(8) + "<Descrizione>" + XMLEscape(db.Sp_Altro1_Descrizione, 1000) + "</Descrizione>" + ac);
                sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Altro1) + "</PrezzoUnitario>" + ac);
                sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Altro1) + "</PrezzoTotale>" + ac);
                sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.Sp_Altro1_Aliquota * 100) + "</AliquotaIVA>" + ac);
                if (!string.IsNullOrWhiteSpace(db.Sp_Altro1_Natura)) sb.Append(Spazi(8) + "<Natura>" + db.Sp_Altro1_Natura + "</Natura>" + ac);
                sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                sb.Append(Spazi(10) + "<TipoDato>AswSpAcces</TipoDato>" + ac);
                sb.Append(Spazi(10) + "<RiferimentoTesto>" + XMLEscape(db.Sp_Altro1_Descrizione, 53) + " #SP99#</RiferimentoTesto>" + ac);
                sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                #endregion
            }
            if (db.Sp_Altro2 != 0)
            {
                #region SP ALTRO2
                sec_RigaAdd++;
                sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                sb.Append(Spazi(8) + "<TipoCessionePrestazione>AC</TipoCessionePrestazione>" + ac);
                // This block mirrors Altro1 with the Altro2 fields, and both share the #SP99# code
                // in their marker.
                sb.Append(Spazi(8) + "<Descrizione>" + XMLEscape(db.Sp_Altro2_Descrizione, 1000) + "</Descrizione>" + ac);
                sb.Append(Spazi(8) + "<PrezzoUnitario>" + FormattaNumero(db.Sp_Altro2) + "</PrezzoUnitario>" + ac);
                sb.Append(Spazi(8) + "<PrezzoTotale>" + FormattaNumero(db.Sp_Altro2) + "</PrezzoTotale>" + ac);
                sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.Sp_Altro2_Aliquota * 100) + "</AliquotaIVA>" + ac);
                if (!string.IsNullOrWhiteSpace(db.Sp_Altro2_Natura)) sb.Append(Spazi(8) + "<Natura>" + db.Sp_Altro2_Natura + "</Natura>" + ac);
                sb.Append(Spazi(8) + "<AltriDatiGestionali>" + ac);
                sb.Append(Spazi(10) + "<TipoDato>AswSpAcces</TipoDato>" + ac);
                sb.Append(Spazi(10) + "<RiferimentoTesto>" + XMLEscape(db.Sp_Altro2_Descrizione, 53) + " #SP99#</RiferimentoTesto>" + ac);
                sb.Append(Spazi(8) + "</AltriDatiGestionali>" + ac);
                sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                #endregion
            }


            // Riga riferimenti ordine cliente
            if (!string.IsNullOrWhiteSpace(db.Rifaccorp))
            {
                string chunk;
                // Long text is split into 1000-character chunks, one zero-value line each. E.g.
                // 2500 characters give chunks of 1000, 1000 and 500, so three lines; exactly 1000
                // characters give one line. Chunks are cut before character replacement and
                // escaping.
                for (int i = 0; i < db.Rifaccorp.Length; i += 1000)
                {
                    if (db.Rifaccorp.Length > i + 1000)
                        chunk = db.Rifaccorp.Substring(i, 1000);
                    else
                        chunk = db.Rifaccorp.Substring(i);

                    sec_RigaAdd++;
                    sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                    sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                    sb.Append(Spazi(8) + "<Descrizione>" + XMLEscape(u.ReplaceNonBasicLatinAndSupplement(chunk, " "), 1000) + "</Descrizione>" + ac);
                    sb.Append(Spazi(8) + "<Quantita>0.00</Quantita>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoTotale>0.00</PrezzoTotale>" + ac);
                    // Zero-value text lines take the rate and nature of the first summary entry.
                    sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + ac);
                    sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                }
            }

            // Riga note documento
            if (!string.IsNullOrWhiteSpace(db.Note))
            {
                string chunk;

                // Eventuali note (già provenienti da sconti, cassa prev., bollo)
                for (int i = 0; i < db.Note.Length; i += 1000)
                {
                    if (db.Note.Length > i + 1000)
                        chunk = db.Note.Substring(i, 1000);
                    else
                        chunk = db.Note.Substring(i);

                    sec_RigaAdd++;
                    sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                    sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                    sb.Append(Spazi(8) + "<Descrizione>" + XMLEscape(u.ReplaceNonBasicLatinAndSupplement(chunk, " "), 1000) + "</Descrizione>" + ac);
                    sb.Append(Spazi(8) + "<Quantita>0.00</Quantita>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoTotale>0.00</PrezzoTotale>" + ac);
                    sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + ac);
                    sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                }
            }

            if (!string.IsNullOrWhiteSpace(db.NoteIntento))
            {
                string chunk;

                // Eventuali note (con indicazione intento non fluido)
                for (int i = 0; i < db.NoteIntento.Length; i += 1000)
                {
                    if (db.NoteIntento.Length > i + 1000)
                        chunk = db.NoteIntento.Substring(i, 1000);
                    else
                        chunk = db.NoteIntento.Substring(i);

                    sec_RigaAdd++;
                    sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                    sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                    sb.Append(Spazi(8) + "<Descrizione>" + XMLEscape(u.ReplaceNonBasicLatinAndSupplement(chunk, " "), 1000) + "</Descrizione>" + ac);
                    sb.Append(Spazi(8) + "<Quantita>0.00</Quantita>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoTotale>0.00</PrezzoTotale>" + ac);
                    sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + ac);
                    sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                }
            }

            if (!string.IsNullOrWhiteSpace(db.NoteTipoDoc))
            {
                string chunk;

                // Eventuali note (con indicazione tipo d documento, emesso da Aswin)
                for (int i = 0; i < db.NoteTipoDoc.Length; i += 1000)
                {
                    if (db.NoteTipoDoc.Length > i + 1000)
                        chunk = db.NoteTipoDoc.Substring(i, 1000);
                    else
                        chunk = db.NoteTipoDoc.Substring(i);

                    sec_RigaAdd++;
                    sb.Append(Spazi(6) + "<DettaglioLinee>" + ac);
                    sb.Append(Spazi(8) + "<NumeroLinea>" + sec_RigaAdd + "</NumeroLinea>" + ac);
                    sb.Append(Spazi(8) + "<Descrizione>" + XMLEscape(u.ReplaceNonBasicLatinAndSupplement(chunk, " "), 1000) + "</Descrizione>" + ac);
                    sb.Append(Spazi(8) + "<Quantita>0.00</Quantita>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoUnitario>0.00</PrezzoUnitario>" + ac);
                    sb.Append(Spazi(8) + "<PrezzoTotale>0.00</PrezzoTotale>" + ac);
                    sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[0].Aliquota * 100) + "</AliquotaIVA>" + ac);
                    if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[0].NaturaPA)) sb.Append(Spazi(8) + "<Natura>" + db.AliquoteIvaDoc[0].NaturaPA + "</Natura>" + ac);
                    sb.Append(Spazi(6) + "</DettaglioLinee>" + ac);
                }
            }

            #region DATI RIEPILOGO (riepilogo iva)
            // The summary writes one DatiRiepilogo per VAT entry whose DesIva is non-blank. The
            // first entry is always written even with a blank DesIva; later entries with a blank
            // DesIva are skipped.
            double sec_Imponibile = 0;
            double sec_Aliquota = 0;


            // Ciclo per vedere se ci sono altre aliquote
            for (int i = 0; i < db.AliquoteIvaDoc.Count(); i++)
            {
                // The taxable amount is taken from the entry as stored and converted to decimal
                // before formatting; no line totals are summed here.
                sec_Imponibile = db.AliquoteIvaDoc[i].Imponibile;

                if ((!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[i].DesIva)) || i == 0)
                {
                    sec_Aliquota = 0;
                    sb.Append(Spazi(6) + "<DatiRiepilogo>" + ac);

                    #region prima data aliquota come testata (3.2.4 di FatturaPA inviata dalla PA ad SdI)
                    // Omaggi that is blank, M, V, S or O keeps the entry's real rate and tax. Any
                    // other value is written as a gift bucket with rate 0, tax 0, N2.2 when the
                    // rate is positive, and a fixed legal reference.
                    if (string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[i].Omaggi) || db.AliquoteIvaDoc[i].Omaggi == "M" || db.AliquoteIvaDoc[i].Omaggi == "V" || db.AliquoteIvaDoc[i].Omaggi == "S" || db.AliquoteIvaDoc[i].Omaggi == "O")
                    {
                        sec_Aliquota = db.AliquoteIvaDoc[i].Aliquota;
                        sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(db.AliquoteIvaDoc[i].Aliquota * 100) + "</AliquotaIVA>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[i].NaturaPA))
                        {
                            sb.Append(Spazi(8) + "<Natura>" + db.AliquoteIvaDoc[i].NaturaPA + "</Natura>" + ac);
                        }
                    }
                    else
                    {
                        sec_Aliquota = 0;
                        sb.Append(Spazi(8) + "<AliquotaIVA>" + FormattaNumero(0) + "</AliquotaIVA>" + ac);
                        // Controllo se l'articolo è omaggio o no
                        sb.Append(Spazi(8) + "<Natura>" + (db.AliquoteIvaDoc[i].Aliquota > 0 ? "N2.2" : db.AliquoteIvaDoc[i].NaturaPA) + "</Natura>" + ac);
                    }
                    #endregion

                    // SpeseAccessorie adds up the expenses whose CodIva matches this entry, plus
                    // the CONAI totals of rows with the same Codiva and, except for one NSerie
                    // value, their RAEE amounts. E.g. transport 10 and a row with CONAI 2 under
                    // the same code give 12. The sum is rounded to two decimals and omitted when
                    // zero.
                    double importoNonSoggettiIva = 0;
                    if (db.Sp_Incasso_CodIva == db.AliquoteIvaDoc[i].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Incasso;
                    }
                    if (db.Sp_Bolli_CodIva == db.AliquoteIvaDoc[i].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Bolli;
                    }
                    if (db.Sp_Trasporto_CodIva == db.AliquoteIvaDoc[i].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Trasporto;
                    }
                    if (db.Sp_Altro1_CodIva == db.AliquoteIvaDoc[i].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Altro1;
                    }
                    if (db.Sp_Altro2_CodIva == db.AliquoteIvaDoc[i].CodIva)
                    {
                        importoNonSoggettiIva += db.Sp_Altro2;
                    }
                    for (int k = 0; k < db.RigheDoc.Count(); k++)
                        if ((db.RigheDoc[k].Conai_Totale != 0 || db.RigheDoc[k].Imp_RAEE != 0) && db.RigheDoc[k].Codiva == db.AliquoteIvaDoc[i].CodIva)
                        {
                            importoNonSoggettiIva += db.RigheDoc[k].Conai_Totale;
                            if (db.DatiAzienda.NSerie != "00001110")
                            {
                                importoNonSoggettiIva += db.RigheDoc[k].Imp_RAEE * db.RigheDoc[k].Quantità;
                            }
                        }
                    if (importoNonSoggettiIva != 0)
                    {
                        sb.Append(Spazi(8) + "<SpeseAccessorie>" + FormattaNumero(Math.Round(importoNonSoggettiIva, 2, MidpointRounding.AwayFromZero)) + "</SpeseAccessorie>" + ac);
                    }
                    sb.Append(Spazi(8) + "<ImponibileImporto>" + FormattaNumero((decimal)sec_Imponibile) + "</ImponibileImporto>" + ac);
                    if (string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[i].Omaggi) || db.AliquoteIvaDoc[i].Omaggi == "M" || db.AliquoteIvaDoc[i].Omaggi == "V" || db.AliquoteIvaDoc[i].Omaggi == "S" || db.AliquoteIvaDoc[i].Omaggi == "O")
                    {
                        sb.Append(Spazi(8) + "<Imposta>" + FormattaNumero(db.AliquoteIvaDoc[i].Imposta) + "</Imposta>" + ac);
                        // Split payment forces EsigibilitaIVA S. Otherwise the entry's own value
                        // is written only for a positive rate, so entries at rate zero carry none.
                        if (db.AliquoteIvaDoc[i].SplitPayment)
                        {
                            sb.Append(Spazi(8) + "<EsigibilitaIVA>S</EsigibilitaIVA>" + ac);
                        }
                        else
                        {
                            if (sec_Aliquota > 0)
                            {
                                sb.Append(Spazi(8) + "<EsigibilitaIVA>" + db.AliquoteIvaDoc[i].EsigibilitaIVA + "</EsigibilitaIVA>" + ac);
                            }
                        }
                        // When NaturaPA is set, DesIva is escaped with 100 and also serves as
                        // RiferimentoNormativo.
                        if (!string.IsNullOrWhiteSpace(db.AliquoteIvaDoc[i].NaturaPA))
                        {
                            sb.Append(Spazi(8) + "<RiferimentoNormativo>" + XMLEscape(db.AliquoteIvaDoc[i].DesIva, 100) + "</RiferimentoNormativo>" + ac);
                        }
                    }
                    else
                    {
                        sb.Append(Spazi(8) + "<Imposta>" + FormattaNumero(0) + "</Imposta>" + ac);
                        sb.Append(Spazi(8) + "<RiferimentoNormativo>Omaggi art. 2 c. 2 n. 4 DPR 633/72</RiferimentoNormativo>" + ac);
                    }

                    sb.Append(Spazi(6) + "</DatiRiepilogo>" + ac);
                }
            }
            #endregion

            sb.Append(Spazi(4) + "</DatiBeniServizi>" + ac);
            #endregion








            #region DATI PAGAMENTO
            // DatiPagamento is written only when there is at least one due date. One due date
            // gives TP02 and several give TP01.
            if (db.ScadenzeDoc != null && db.ScadenzeDoc.Count() > 0)
            {
                sb.Append(Spazi(4) + "<DatiPagamento>" + ac);
                sb.Append(Spazi(6) + "<CondizioniPagamento>" + (db.ScadenzeDoc.Count() <= 1 ? "TP02" : "TP01") + "</CondizioniPagamento>" + ac);

                for (int i = 0; i < db.ScadenzeDoc.Count(); i++)
                {
                    // Each due date becomes a DettaglioPagamento. The beneficiary is the seller:
                    // db.RagioneSociale with TipoAnag 1, the company name otherwise.
                    sb.Append(Spazi(6) + "<DettaglioPagamento>" + ac);

                    //  Nuova regola dal 01/06/2023 ai sensi del provvedimento 99226 del 29/06/2000
                    sb.Append(Spazi(8) + "<Beneficiario>" + XMLEscape(db.TipoAnag == 1 ? db.RagioneSociale : db.DatiAzienda.RagioneSociale, 200) + "</Beneficiario>" + ac);

                    // CodPagPA is copied unchanged as ModalitaPagamento for every installment.
                    sb.Append(Spazi(8) + "<ModalitaPagamento>" + db.CodPagPA + "</ModalitaPagamento>" + ac);
                    // With Finemese the reference date is the last day of the document's month,
                    // and DaysInMonth handles leap years. Otherwise it is the document date
                    // itself.
                    if (db.Finemese)
                    {
                        sb.Append(Spazi(8) + "<DataRiferimentoTerminiPagamento>" + new DateTime(db.DataDoc.Year, db.DataDoc.Month, DateTime.DaysInMonth(db.DataDoc.Year, db.DataDoc.Month)).ToString("yyyy-MM-dd") + "</DataRiferimentoTerminiPagamento>" + ac);
                    } 
                    else
                    {
                        sb.Append(Spazi(8) + "<DataRiferimentoTerminiPagamento>" + db.DataDoc.ToString("yyyy-MM-dd") + "</DataRiferimentoTerminiPagamento>" + ac);
                    }
                    // GiorniTerminiPagamento comes from scad1 to scad12 by position, so the third
                    // due date uses scad3. A thirteenth or later due date gets no days element.
                    switch (i + 1)
                    {

                        case 1:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad1 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 2:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad2 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 3:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad3 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 4:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad4 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 5:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad5 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 6:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad6 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 7:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad7 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 8:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad8 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 9:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad9 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 10:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad10 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 11:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad11 + "</GiorniTerminiPagamento>" + ac);
                            break;
                        case 12:
                            sb.Append(Spazi(8) + "<GiorniTerminiPagamento>" + db.scad12 + "</GiorniTerminiPagamento>" + ac);
                            break;
                    }
                    // The due date and amount come from the installment itself, independent of the
                    // scad fields above.
                    sb.Append(Spazi(8) + "<DataScadenzaPagamento>" + db.ScadenzeDoc[i].ScadenzaRata.ToString("yyyy-MM-dd") + "</DataScadenzaPagamento>" + ac);
                    sb.Append(Spazi(8) + "<ImportoPagamento>" + FormattaNumero(db.ScadenzeDoc[i].ImportoRata) + "</ImportoPagamento>" + ac);

                    // TipoPag 1 and 4 use the Banca, IBAN, Abi and Cab fields. The IBAN, once
                    // spaces are removed, is written only at 27 characters, the length of an
                    // Italian IBAN. Other payment types use the Ns fields, add BIC and write
                    // NsIBAN with its spaces removed and no length test.
                    if (db.TipoPag == 1 || db.TipoPag == 4)
                    {
                        // Dati banca aziendale per pagamenti Bonifico (1) o Rimessa Diretta (4)
                        if (!string.IsNullOrWhiteSpace(db.Banca)) sb.Append(Spazi(8) + "<IstitutoFinanziario>" + XMLEscape(db.Banca, 80) + "</IstitutoFinanziario>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.IBAN))
                        {
                            string iban = db.IBAN.Replace(" ", "");
                            if (iban.Length == 27) sb.Append(Spazi(8) + "<IBAN>" + iban + "</IBAN>" + ac);
                        }
                        if (!string.IsNullOrWhiteSpace(db.Abi)) sb.Append(Spazi(8) + "<ABI>" + db.Abi + "</ABI>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.Cab)) sb.Append(Spazi(8) + "<CAB>" + db.Cab + "</CAB>" + ac);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(db.NsBanca)) sb.Append(Spazi(8) + "<IstitutoFinanziario>" + XMLEscape(db.NsBanca, 80) + "</IstitutoFinanziario>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.NsIBAN)) sb.Append(Spazi(8) + "<IBAN>" + db.NsIBAN.Replace(" ", "") + "</IBAN>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.NsABI)) sb.Append(Spazi(8) + "<ABI>" + db.NsABI + "</ABI>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.NsCAB)) sb.Append(Spazi(8) + "<CAB>" + db.NsCAB + "</CAB>" + ac);
                        if (!string.IsNullOrWhiteSpace(db.NsBIC)) sb.Append(Spazi(8) + "<BIC>" + db.NsBIC + "</BIC>" + ac);

                    }

                    sb.Append(Spazi(6) + "</DettaglioPagamento>" + ac);
                }
                sb.Append(Spazi(4) + "</DatiPagamento>" + ac);
            }
            #endregion

            #region DATI ALLEGATI
            // Each entry gets its own Allegati block: Testo1 is the name, Testo2 the format,
            // Testo3 the description and Testo4 the content. All of them are written without
            // XMLEscape.
            if (db.Allegati != null)
            {
                for (int i = 0; i < db.Allegati.Count(); i++)
                {
                    sb.Append(Spazi(4) + "<Allegati>" + ac);
                    sb.Append(Spazi(6) + "<NomeAttachment>" + db.Allegati[i].Testo1 + "</NomeAttachment>" + ac);
                    sb.Append(Spazi(6) + "<FormatoAttachment>" + db.Allegati[i].Testo2 + "</FormatoAttachment>" + ac);
                    sb.Append(Spazi(6) + "<DescrizioneAttachment>" + db.Allegati[i].Testo3 + "</DescrizioneAttachment>" + ac);
                    sb.Append(Spazi(6) + "<Attachment>" + db.Allegati[i].Testo4 + "</Attachment>" + ac);
                    sb.Append(Spazi(4) + "</Allegati>" + ac);
                }
            }
            #endregion











            // This closes the body and then the root; the string returned is the whole document,
            // ending with CRLF.
            sb.Append(Spazi(2) + "</FatturaElettronicaBody>" + ac);
            sb.Append("</p:FatturaElettronica>" + ac);

            return sb.ToString();
        }
    }
}
