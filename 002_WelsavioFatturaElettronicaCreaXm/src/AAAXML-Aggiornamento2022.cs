/*
 * Writes the optional reference blocks of an electronic invoice body into a caller-supplied
 * StringBuilder. For a given type code, it selects the matching entries from the document header
 * and wraps each one in its own element at a six-space indent. Each element is filled with child
 * elements at an eight-space indent. Line references are translated from a document row number to
 * the NRigaR value of the matching document line. The method appends to the caller's builder and
 * returns the whole accumulated text, not only the part it added.
 */
using Welsavio.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welsavio.FatturaElettronicaCreaXml  
{
    static partial class AAAXML
    {
        /// <summary>
        /// The tipo code chooses both which entries are written and which wrapper tag is used; for
        /// codes other than 0 to 4 and 6, no wrapper is appended, but the children still are.
        /// </summary>
        private static string InserisciDatiAggiuntivi2022(byte tipo, StringBuilder xml, TestataDoc db)
        {
            var acapo = "\r\n";
            string[] rifRighe;
            if (db.ElencoDatiAggiuntivi != null)
            {
                // Only entries whose Tipo equals the argument are kept; if none match, nothing is
                // appended.
                List<DatiAggiuntivi> dati = db.ElencoDatiAggiuntivi.Where(d => d.Tipo == tipo).ToList();
                for (int i = 0; i < dati.Count(); i++)
                {
                    switch (tipo)
                    {
                        case 0: xml.Append(Spazi(6) + "<DatiOrdineAcquisto>" + acapo); break;
                        case 1: xml.Append(Spazi(6) + "<DatiContratto>" + acapo); break;
                        case 2: xml.Append(Spazi(6) + "<DatiConvenzione>" + acapo); break;
                        case 3: xml.Append(Spazi(6) + "<DatiRicezione>" + acapo); break;
                        case 4: xml.Append(Spazi(6) + "<DatiFattureCollegate>" + acapo); break;
                        case 6: xml.Append(Spazi(6) + "<DatiSAL>" + acapo); break;
                    }
                    if (tipo == 6)
                    {
                        // For type 6, only the phase reference is written, holding RifNRiga as is
                        // without escaping, and every other field is ignored.
                        xml.Append(Spazi(8) + "<RiferimentoFase>" + dati[i].RifNRiga + "</RiferimentoFase>" + acapo);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(dati[i].RifNRiga))
                        {
                            // RifNRiga is a comma-separated list, so "3,5" gives two lookups;
                            // pieces that do not parse as integers are skipped.
                            rifRighe = dati[i].RifNRiga.Split(',');
                            for (int r = 0; r < rifRighe.Count(); r++)
                            {
                                int q;
                                if (int.TryParse(rifRighe[r],out q))
                                {
                                    var list = db.RigheDoc.Where(x => x.NRiga == Convert.ToInt32(rifRighe[r])).ToList();
                                    if (list.Count > 0)
                                    {
                                        xml.Append(Spazi(8) + "<RiferimentoNumeroLinea>" + list[0].NRigaR + "</RiferimentoNumeroLinea>" + acapo);
                                    }
                                }
                            }
                        }
                        // Each optional child is written only when it has a value, in this fixed
                        // order.
                        if (!string.IsNullOrWhiteSpace(dati[i].Ndocumento)) xml.Append(Spazi(8) + "<IdDocumento>" + XMLEscape(dati[i].Ndocumento, 20) + "</IdDocumento>" + acapo);
                        // DateTime.MinValue stands for no date, so the element is omitted in that
                        // case.
                        if (dati[i].DataDocumento > DateTime.MinValue) xml.Append(Spazi(8) + "<Data>" + dati[i].DataDocumento.ToString("yyyy-MM-dd") + "</Data>" + acapo);
                        if (!string.IsNullOrWhiteSpace(dati[i].NumItem)) xml.Append(Spazi(8) + "<NumItem>" + XMLEscape(dati[i].NumItem, 20) + "</NumItem>" + acapo);
                        if (!string.IsNullOrWhiteSpace(dati[i].CodiceCommessaConvenzione)) xml.Append(Spazi(8) + "<CodiceCommessaConvenzione>" + XMLEscape(dati[i].CodiceCommessaConvenzione, 100) + "</CodiceCommessaConvenzione>" + acapo);
                        if (!string.IsNullOrWhiteSpace(dati[i].CodiceCUP)) xml.Append(Spazi(8) + "<CodiceCUP>" + XMLEscape(dati[i].CodiceCUP, 15) + "</CodiceCUP>" + acapo);
                        if (!string.IsNullOrWhiteSpace(dati[i].CodiceCIG)) xml.Append(Spazi(8) + "<CodiceCIG>" + XMLEscape(dati[i].CodiceCIG, 15) + "</CodiceCIG>" + acapo);
                    }

                    switch (tipo)
                    {
                        case 0: xml.Append(Spazi(6) + "</DatiOrdineAcquisto>" + acapo); break;
                        case 1: xml.Append(Spazi(6) + "</DatiContratto>" + acapo); break;
                        case 2: xml.Append(Spazi(6) + "</DatiConvenzione>" + acapo); break;
                        case 3: xml.Append(Spazi(6) + "</DatiRicezione>" + acapo); break;
                        case 4: xml.Append(Spazi(6) + "</DatiFattureCollegate>" + acapo); break;
                        case 6: xml.Append(Spazi(6) + "</DatiSAL>" + acapo); break;
                    }
                }
            }
            return xml.ToString();
        }
    }
}
