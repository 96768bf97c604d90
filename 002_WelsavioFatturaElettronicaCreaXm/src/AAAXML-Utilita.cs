/*
 * Builds parts of the electronic-invoice XML as plain strings. InserisciDatiAggiuntivi adds one
 * element block per additional-data entry of a given type to the text it receives. It uses
 * RipetiCarattere for indentation, XMLEscape for escaped and length-limited values, and the
 * document's RigheDoc to translate line references. The remaining helpers turn phone numbers, hex
 * values and numbers into text. None of these methods read or write shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Classe statica che contiene le funzioni di utilità 
   internal static partial class AAAXML
    {
        /// <summary>
        /// Adds to xml one wrapper block for each entry of db.ElencoDatiAggiuntivi whose Tipo
        /// equals tipo, in list order, and returns the longer string. A null list, or a list with
        /// no matching entry, returns xml unchanged. Tipo 0, 1, 2, 3, 4 and 6 select the wrapper
        /// element. The wrapper is indented 6 spaces and its children 8.
        /// </summary>
        private static string InserisciDatiAggiuntivi(byte tipo, string xml, TestataDoc db)
        {
            // Lines always end in CR LF, whatever Environment.NewLine is on the host.
            const string ni = "\r\n";       // new line
            string[] rifRighe;
            List<DatiAggiuntivi> EleDatiAggiuntivi;
            if (db.ElencoDatiAggiuntivi != null)
            {
                EleDatiAggiuntivi = db.ElencoDatiAggiuntivi.Where(a => a.Tipo == tipo).ToList();
                for (int j = 0; j < EleDatiAggiuntivi.Count(); j += 1)
                {
                    switch (tipo)
                    {
                        case 0:
                            xml = RipetiCarattere(xml, ' ', 6) + "<DatiOrdineAcquisto>" + ni;
                            break;
                        case 1:
                            xml = RipetiCarattere(xml, ' ', 6) + "<DatiContratto>" + ni;
                            break;
                        case 2:
                            xml = RipetiCarattere(xml, ' ', 6) + "<DatiConvenzione>" + ni;
                            break;
                        case 3:
                            xml = RipetiCarattere(xml, ' ', 6) + "<DatiRicezione>" + ni;
                            break;
                        case 4:
                            xml = RipetiCarattere(xml, ' ', 6) + "<DatiFattureCollegate>" + ni;
                            break;
                        case 6:
                            xml = RipetiCarattere(xml, ' ', 6) + "<DatiSAL>" + ni;
                            break;
                    }
                    // For DatiSAL the RifNRiga text is written directly as RiferimentoFase, and
                    // none of the other child elements are produced.
                    if (tipo == 6)     // SAL
                    {
                        xml = RipetiCarattere(xml, ' ', 8) + "<RiferimentoFase>" + EleDatiAggiuntivi[j].RifNRiga + "</RiferimentoFase>" + ni;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(EleDatiAggiuntivi[j].RifNRiga))
                        {
                            // RifNRiga is a comma-separated list of internal line numbers, each
                            // translated into that line's NRigaR. Example: with "3, 5,x", where
                            // NRiga 3 has NRigaR 1 and NRiga 5 has NRigaR 2, the output is
                            // RiferimentoNumeroLinea 1 then 2. int.TryParse tolerates the space
                            // before 5, and "x" fails to parse and is skipped.
                            rifRighe = EleDatiAggiuntivi[j].RifNRiga.Split(',');
                            for (int i = 0; i < rifRighe.Count(); i += 1)
                            {
                                int nRiga;
                                if (int.TryParse(rifRighe[i], out nRiga))
                                {
                                    // Only the first line with a matching NRiga is used, and a
                                    // number with no matching line writes nothing.
                                    List<RigaDoc> rRighe = db.RigheDoc.Where(x => x.NRiga == Convert.ToInt32(rifRighe[i])).ToList();
                                    if (rRighe.Count > 0)
                                        xml = RipetiCarattere(xml, ' ', 8) + "<RiferimentoNumeroLinea>" + rRighe[0].NRigaR + "</RiferimentoNumeroLinea>" + ni;
                                }
                            }
                        }
                        // Blank text values are left out; the others are escaped and cut to 20
                        // characters (IdDocumento, NumItem), 100 (CodiceCommessaConvenzione) or 15
                        // (CUP, CIG).
                        if (!string.IsNullOrWhiteSpace(EleDatiAggiuntivi[j].Ndocumento))
                            xml = RipetiCarattere(xml, ' ', 8) + "<IdDocumento>" + XMLEscape(EleDatiAggiuntivi[j].Ndocumento, 20) + "</IdDocumento>" + ni;
                        // An unset date (DateTime.MinValue) is left out; any other date is written
                        // as yyyy-MM-dd.
                        if (EleDatiAggiuntivi[j].DataDocumento > DateTime.MinValue)
                            xml = RipetiCarattere(xml, ' ', 8) + "<Data>" + EleDatiAggiuntivi[j].DataDocumento.ToString("yyyy-MM-dd") + "</Data>" + ni;
                        if (!string.IsNullOrWhiteSpace(EleDatiAggiuntivi[j].NumItem))
                            xml = RipetiCarattere(xml, ' ', 8) + "<NumItem>" + XMLEscape(EleDatiAggiuntivi[j].NumItem, 20) + "</NumItem>" + ni;
                        if (!string.IsNullOrWhiteSpace(EleDatiAggiuntivi[j].CodiceCommessaConvenzione))
                            xml = RipetiCarattere(xml, ' ', 8) + "<CodiceCommessaConvenzione>" + XMLEscape(EleDatiAggiuntivi[j].CodiceCommessaConvenzione, 100) + "</CodiceCommessaConvenzione>" + ni;
                        if (!string.IsNullOrWhiteSpace(EleDatiAggiuntivi[j].CodiceCUP))
                            xml = RipetiCarattere(xml, ' ', 8) + "<CodiceCUP>" + XMLEscape(EleDatiAggiuntivi[j].CodiceCUP, 15) + "</CodiceCUP>" + ni;
                        if (!string.IsNullOrWhiteSpace(EleDatiAggiuntivi[j].CodiceCIG))
                            xml = RipetiCarattere(xml, ' ', 8) + "<CodiceCIG>" + XMLEscape(EleDatiAggiuntivi[j].CodiceCIG, 15) + "</CodiceCIG>" + ni;
                   }

                    // Closes the wrapper opened above using the same tipo mapping, so each of
                    // those types yields one matched pair of tags.
                    switch (tipo)
                    {
                        case 0:
                            xml = RipetiCarattere(xml, ' ', 6) + "</DatiOrdineAcquisto>" + ni;
                            break;
                        case 1:
                            xml = RipetiCarattere(xml, ' ', 6) + "</DatiContratto>" + ni;
                            break;
                        case 2:
                            xml = RipetiCarattere(xml, ' ', 6) + "</DatiConvenzione>" + ni;
                            break;
                        case 3:
                            xml = RipetiCarattere(xml, ' ', 6) + "</DatiRicezione>" + ni;
                            break;
                        case 4:
                            xml = RipetiCarattere(xml, ' ', 6) + "</DatiFattureCollegate>" + ni;
                            break;
                        case 6:
                            xml = RipetiCarattere(xml, ' ', 6) + "</DatiSAL>" + ni;
                            break;
                    }
                }
            }
            return xml;
        }

        /// <summary>
        /// Appends lunghezza copies of carattere to stringa; it does not repeat stringa. Example:
        /// ("ab", ' ', 3) gives "ab   ".
        /// </summary>
        public static string RipetiCarattere(string stringa, char carattere, int lunghezza)
        {
            return stringa + new string(carattere, lunghezza);
        }
        public static string Spazi( int lunghezza)
        {
            return new string(' ', lunghezza);
        }
        /// <summary>
        /// Extension method that removes every space and '+' and keeps at most maxLength
        /// characters. Example: "+39 02 1234" with maxLength 8 gives "39021234".
        /// </summary>
        public static string FormattaTelefono( this string s, int maxLength)
        {
            string telefono = s.Replace(" ", "");
            telefono = telefono.Replace("+", "");
            if (telefono.Length > maxLength)
                telefono = telefono.Substring(0, maxLength);
            return(telefono);
        }
        /// <summary>
        /// Uppercase hexadecimal with no prefix or padding: 255 gives "FF", and -1 gives its 32-bit
        /// two's complement "FFFFFFFF".
        /// </summary>
        public static string Hex( int num)
        {
            return num.ToString("X");
        }
        public static string FormattaNumero(decimal num)
        {
            // The pattern keeps two to eight decimals with no grouping: 3 gives "3.00", 0.125
            // gives "0.125" and 1234.5 gives "1234.50". A comma produced by the current culture's
            // decimal separator is then turned into a dot.
            string s = num.ToString("##0.00######");
            s = s.Replace(",", ".");
            return (s);
        }
        public static string FormattaNumero(int num)
        {
            return FormattaNumero((decimal)num);
        }
        public static string FormattaNumero(double num)
        {
            // Same pattern as the decimal overload, applied to the double directly.
            string s = num.ToString("##0.00######");
            s = s.Replace(",", ".");
            return (s);
        }

        public static string XMLEscape(string Stringa, int LunghezzaMax)
        {
            if( string.IsNullOrEmpty(Stringa))
                return  ( string.Empty);

            if ( Stringa.Length > LunghezzaMax)
                Stringa = Stringa.Substring(0, LunghezzaMax);
            Stringa = Stringa.Replace("€", "EURO");  // simbolo € etichetta
            // The length cut above is applied to the raw text. & must be replaced before the other
            // entities; otherwise "&lt;" would become "&amp;lt;".
            Stringa = Stringa.Replace("&", "&amp;");
            Stringa = Stringa.Replace("\"", "&quot;");
            Stringa = Stringa.Replace("'", "&apos;");
            Stringa = Stringa.Replace("<", "&lt;");
            Stringa = Stringa.Replace(">", "&gt;");
            // Line breaks and tabs become single spaces, so the value stays on one output line.
            Stringa = Stringa.Replace(Environment.NewLine, " ");
            Stringa = Stringa.Replace("\t", " ");
            Stringa = Stringa.Replace("\r\n", " ");
            return (Stringa);
        }
   }
}
