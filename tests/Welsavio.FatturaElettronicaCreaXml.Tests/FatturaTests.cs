/*
 * Checks the invoice builder: validation of company and invoice data, the XML that
 * CreaTracciatoXml writes, the character replacement in StringUtility and saving to JSON. Each
 * test starts from a fresh TestataDoc read from fattura.json beside the binaries and changes a few
 * fields. It then either inspects the message the checks return, null when nothing is wrong and
 * otherwise the problems joined together, or parses the generated XML and reads elements by path.
 * Since every test reloads the JSON, no change carries over from one test to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Welsavio.FatturaElettronicaCreaXml;
using Welsavio.Utility;
using Xunit;

namespace Welsavio.FatturaElettronicaCreaXml.Tests
{
    public class FatturaTests
    {
        /// <summary>The complete invoice that the example ships, read as the example reads it.</summary>
        private static TestataDoc Fattura()
        {
            string json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fattura.json"));
            return JsonConvert.DeserializeObject<TestataDoc>(json);
        }

        private static XElement Xml(TestataDoc fattura)
        {
            // CreaTracciatoXml is an instance method that also takes the document, here the same
            // object, and must return text that begins with an XML declaration.
            string xml = fattura.CreaTracciatoXml(fattura);
            Assert.StartsWith("<?xml", xml);
            return XDocument.Parse(xml).Root;
        }

        /// <summary>
        /// Follows a slash-separated path of unqualified child elements. A missing step leaves e
        /// null, so the next Element call throws and the test fails.
        /// </summary>
        private static string Testo(XElement radice, string percorso)
        {
            XElement e = radice;
            foreach (string nome in percorso.Split('/'))
                e = e.Element(nome);
            return e.Value;
        }

        [Fact]
        public void ControlloDatiAzienda_DatiCompletiNull_DatiMancantiElencati()
        {
            TestataDoc fattura = Fattura();
            // The shipped company data passes, and null means no problems were found.
            Assert.Null(fattura.ControlloDatiAzienda(fattura.DatiAzienda));

            // Only the two flags are set; each missing group yields its own message, while the
            // entirely empty register data raise none.
            var azienda = new DatiAzienda { SocioUnico = 2, StatoLiquidazione = 2 };
            string esito = fattura.ControlloDatiAzienda(azienda);
            Assert.Contains("Ragione sociale", esito);
            Assert.Contains("Partita IVA mancante.", esito);
            Assert.Contains("Indirizzo, CAP o località mancanti.", esito);
            Assert.Contains("Regime fiscale non specificato.", esito);
            Assert.DoesNotContain("registro imprese", esito);
        }

        [Fact]
        public void ControlloDatiAzienda_RegistroImprese_TuttoONiente()
        {
            TestataDoc fattura = Fattura();
            DatiAzienda azienda = fattura.DatiAzienda;

            // REA alone makes an incomplete register set, which is reported.
            azienda.REA = "123456";
            Assert.Contains("registro imprese", fattura.ControlloDatiAzienda(azienda));

            // With REA, office province and the two flags set together, the register set is
            // complete and the check returns null.
            azienda.ProvUfficioREA = "TO";
            azienda.SocioUnico = 1;
            azienda.StatoLiquidazione = 0;
            Assert.Null(fattura.ControlloDatiAzienda(azienda));
        }

        [Fact]
        public void ControlloDatiAzienda_PersonaFisica_RichiedeNomeCognomeECodiceFiscale()
        {
            TestataDoc fattura = Fattura();
            DatiAzienda azienda = fattura.DatiAzienda;
            // For a natural person the check requires name, surname and tax code and no longer
            // asks for the VAT number.
            azienda.PFisica = true;
            azienda.CodiceFiscale = null;

            string esito = fattura.ControlloDatiAzienda(azienda);
            Assert.Contains("Nome e/o cognome persona fisica non specificati.", esito);
            Assert.Contains("Codice fiscale mancante.", esito);
            Assert.DoesNotContain("Partita IVA", esito);
        }

        [Fact]
        public void ControlloDatiFattura_EdEsito_CompletaNull_IncompletaElencaAziendaEFattura()
        {
            TestataDoc fattura = Fattura();
            Assert.Null(fattura.ControlloDatiFattura(fattura));
            // Esito runs both checks and also returns null on complete data.
            Assert.Null(new VerificaDatiDoc().Esito(fattura));

            // Breaks one company field and two invoice fields at once. The StartsWith shows that
            // company messages come before invoice ones, and an empty payment code counts as
            // missing.
            fattura.DatiAzienda.RegimeFiscale = null;
            fattura.RigheDoc = null;
            fattura.CodPagPA = "";
            string esito = new VerificaDatiDoc().Esito(fattura);

            Assert.StartsWith("Regime fiscale non specificato.", esito);
            Assert.Contains("Manca il corpo del documento.", esito);
            Assert.Contains("Manca il tipo di pagamento valido.", esito);
        }

        [Fact]
        public void ControlloDatiFattura_Destinatario_SecondoTipoSoggettoPA()
        {
            TestataDoc fattura = Fattura();
            // With no office code and no PEC, the field reported as missing depends on
            // TipoSoggettoPA: PEC needs the address, public administration the office code and
            // intermediary the recipient code.
            fattura.CodUfficioPA = null;
            fattura.PEC = null;

            fattura.TipoSoggettoPA = TestataDoc.TipoSoggettoFattEl.PEC;
            Assert.Contains("Indirizzo PEC Mancante.", fattura.ControlloDatiFattura(fattura));

            fattura.TipoSoggettoPA = TestataDoc.TipoSoggettoFattEl.PubblicaAmministrazione;
            Assert.Contains("Codice ufficio pubblica amministrazione mancante.", fattura.ControlloDatiFattura(fattura));

            fattura.TipoSoggettoPA = TestataDoc.TipoSoggettoFattEl.Intermediario;
            Assert.Contains("Codice Destinatario (Intermediario) mancante.", fattura.ControlloDatiFattura(fattura));

            // A natural person may have no intermediary code: the XML then carries seven zeros.
            fattura.PF = true;
            fattura.Nome = "Mario";
            fattura.Cognome = "Rossi";
            Assert.Null(fattura.ControlloDatiFattura(fattura));
            Assert.Equal("0000000", Testo(Xml(fattura), "FatturaElettronicaHeader/DatiTrasmissione/CodiceDestinatario"));

            // A private customer with no PEC address gets no empty PECDestinatario.
            fattura.TipoSoggettoPA = TestataDoc.TipoSoggettoFattEl.NonGestito;
            XElement trasmissione = Xml(fattura).Element("FatturaElettronicaHeader").Element("DatiTrasmissione");
            Assert.Equal("0000000", trasmissione.Element("CodiceDestinatario").Value);
            // The element is absent, not written empty.
            Assert.Null(trasmissione.Element("PECDestinatario"));
        }

        [Fact]
        public void ControlloDatiFattura_AliquotaZeroSenzaNatura()
        {
            TestataDoc fattura = Fattura();
            // A zero rate without a nature is reported, and setting N2.2 on that line clears the
            // message.
            fattura.RigheDoc[1].Aliquota = 0;
            Assert.Contains("non indicano la natura", fattura.ControlloDatiFattura(fattura));

            fattura.RigheDoc[1].NaturaPA = "N2.2";
            Assert.Null(fattura.ControlloDatiFattura(fattura));

            // Stamp expenses without a nature are reported even though their rate field holds
            // 0.22.
            fattura.Sp_Bolli = 2;
            fattura.Sp_Bolli_Aliquota = 0.22;
            Assert.Contains("spese bolli non riporta la natura", fattura.ControlloDatiFattura(fattura));
        }

        [Fact]
        public void CreaTracciatoXml_ScriveCedenteCessionarioLineeRiepilogoEPagamento()
        {
            XElement radice = Xml(Fattura());
            XNamespace p = "http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2";
            // The root is qualified with the FatturaPA namespace and carries versione FPR12, while
            // the Testo paths read its children unqualified.
            Assert.Equal(p + "FatturaElettronica", radice.Name);
            Assert.Equal("FPR12", (string)radice.Attribute("versione"));

            Assert.Equal("ABC1234", Testo(radice, "FatturaElettronicaHeader/DatiTrasmissione/CodiceDestinatario"));
            Assert.Equal("09876543210", Testo(radice, "FatturaElettronicaHeader/CedentePrestatore/DatiAnagrafici/IdFiscaleIVA/IdCodice"));
            Assert.Equal("Fornitore Esempio S.p.A.", Testo(radice, "FatturaElettronicaHeader/CedentePrestatore/DatiAnagrafici/Anagrafica/Denominazione"));
            Assert.Equal("Cliente Prova S.r.l.", Testo(radice, "FatturaElettronicaHeader/CessionarioCommittente/DatiAnagrafici/Anagrafica/Denominazione"));
            Assert.Equal("Via Roma 10", Testo(radice, "FatturaElettronicaHeader/CessionarioCommittente/Sede/Indirizzo"));

            XElement body = radice.Element("FatturaElettronicaBody");
            Assert.Equal("2026-03-15", Testo(body, "DatiGenerali/DatiGeneraliDocumento/Data"));
            // 183.00 is the 150.00 taxable amount from the lines (100.00 + 50.00) plus 33.00 VAT
            // at 22%, written with two decimals.
            Assert.Equal("183.00", Testo(body, "DatiGenerali/DatiGeneraliDocumento/ImportoTotaleDocumento"));
            var linee = body.Element("DatiBeniServizi").Elements("DettaglioLinee").ToList();
            Assert.Equal(new[] { "Consulenza tecnica", "Materiale di consumo" }, linee.Select(l => l.Element("Descrizione").Value));
            Assert.Equal(new[] { "100.00", "50.00" }, linee.Select(l => l.Element("PrezzoTotale").Value));
            Assert.Equal("22.00", Testo(body, "DatiBeniServizi/DatiRiepilogo/AliquotaIVA"));
            Assert.Equal("33.00", Testo(body, "DatiBeniServizi/DatiRiepilogo/Imposta"));
            Assert.Equal("MP05", Testo(body, "DatiPagamento/DettaglioPagamento/ModalitaPagamento"));
            Assert.Equal("2026-04-30", Testo(body, "DatiPagamento/DettaglioPagamento/DataScadenzaPagamento"));
        }

        [Fact]
        public void CreaTracciatoXml_EscapeESostituzioneDeiCaratteriNonLatini()
        {
            TestataDoc fattura = Fattura();
            // Mixes XML-special characters with characters outside Latin-1 (dash, check mark) and
            // one inside it (à).
            fattura.RigheDoc[0].Descrizione = "Viti & bulloni <M8> \"zincati\" – città ✓";
            fattura.RigheDoc[0].Um = "m²";
            fattura.CausVendita = "Reso & cambio <merce> " + new string('x', 250);
            fattura.Sp_Altro1 = 5;
            fattura.Sp_Altro1_Aliquota = 0.22;
            fattura.Sp_Altro1_Descrizione = "Spese di imballo & confezionamento speciale per merce fragile";

            XElement body = Xml(fattura).Element("FatturaElettronicaBody");
            XElement linea = body.Element("DatiBeniServizi").Element("DettaglioLinee");

            // Latin-1 letters stay in Descrizione; the unit of measure accepts Basic Latin only.
            Assert.Equal("Viti & bulloni <M8> \"zincati\"   città  ", linea.Element("Descrizione").Value);
            // The superscript two lies outside Basic Latin, so the unit of measure gets a space in
            // its place.
            Assert.Equal("m ", linea.Element("UnitaMisura").Value);
            // Causale holds at most 200 characters; RiferimentoTesto at most 60, its #SP99# code included.
            Assert.Equal(fattura.CausVendita.Substring(0, 200), Testo(body, "DatiGenerali/DatiGeneraliDocumento/Causale"));
            // The other expense's text is cut so that it fits in 60 characters together with "
            // #SP99#": the 53 characters up to "merce" plus those 7 make 60, and "&" counts as one
            // character.
            string altro = body.Descendants("RiferimentoTesto").Single(e => e.Value.EndsWith(" #SP99#")).Value;
            Assert.Equal("Spese di imballo & confezionamento speciale per merce #SP99#", altro);
        }

        [Fact]
        public void StringUtility_SostituisceFuoriBasicLatinEFuoriLatin1()
        {
            var u = new StringUtility();
            // Each character above U+007F becomes one "?", and the emoji, a surrogate pair, also
            // yields a single "?". The Latin-1 variant keeps é but still replaces € and the emoji,
            // and it returns null for null input.
            Assert.Equal("Perch? ??", u.ReplaceNonBasicLatin("Perché €😀", "?"));
            Assert.Equal("Perché ??", u.ReplaceNonBasicLatinAndSupplement("Perché €😀", "?"));
            Assert.Null(u.ReplaceNonBasicLatinAndSupplement(null, " "));
        }

        [Fact]
        public void CreaTracciatoXml_DatiAggiuntiviSecondoTipo()
        {
            TestataDoc fattura = Fattura();
            // Tipo selects the block each entry fills: 0 order, 1 contract, 5 DDT and 6 SAL, as
            // the assertions below show.
            fattura.ElencoDatiAggiuntivi = new ElencoDatiAggiuntivi
            {
                new DatiAggiuntivi { Tipo = 0, Ndocumento = "ORD-7", DataDocumento = new DateTime(2026, 3, 1), RifNRiga = "2,x,9", CodiceCIG = "CIG123" },
                new DatiAggiuntivi { Tipo = 1, Ndocumento = "CONTR-1", NumItem = "R&D <1>" },
                new DatiAggiuntivi { Tipo = 5, Ndocumento = "DDT&3", DataDocumento = new DateTime(2026, 3, 10), RifNRiga = "1" },
                new DatiAggiuntivi { Tipo = 6, RifNRiga = "2" },
            };

            XElement generali = Xml(fattura).Element("FatturaElettronicaBody").Element("DatiGenerali");

            XElement ordine = generali.Element("DatiOrdineAcquisto");
            // From "2,x,9" only 2 is written; neither the non-numeric x nor 9 appears.
            Assert.Equal(new[] { "2" }, ordine.Elements("RiferimentoNumeroLinea").Select(e => e.Value));
            Assert.Equal("ORD-7", ordine.Element("IdDocumento").Value);
            Assert.Equal("2026-03-01", ordine.Element("Data").Value);
            Assert.Equal("CIG123", ordine.Element("CodiceCIG").Value);
            Assert.Equal("CONTR-1", Testo(generali, "DatiContratto/IdDocumento"));
            // Special characters are escaped on output and come back intact when parsed.
            Assert.Equal("R&D <1>", Testo(generali, "DatiContratto/NumItem"));
            Assert.Equal("DDT&3", Testo(generali, "DatiDDT/NumeroDDT"));
            Assert.Equal("1", Testo(generali, "DatiDDT/RiferimentoNumeroLinea"));
            Assert.Equal("2", Testo(generali, "DatiSAL/RiferimentoFase"));
            // Blocks follow a fixed order rather than the input order: DatiSAL comes before
            // DatiDDT although it was added after it.
            Assert.Equal(new[] { "DatiGeneraliDocumento", "DatiOrdineAcquisto", "DatiContratto", "DatiSAL", "DatiDDT" },
                generali.Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void CreaJson_ScriveUnFileCheSiRilegge()
        {
            TestataDoc fattura = Fattura();
            string percorso = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            try
            {
                // CreaJson reports success with the string "Ok".
                Assert.Equal("Ok", fattura.CreaJson(fattura, percorso));

                TestataDoc riletta = JsonConvert.DeserializeObject<TestataDoc>(File.ReadAllText(percorso));
                Assert.Equal(fattura.DataDoc, riletta.DataDoc);
                Assert.Equal("Fornitore Esempio S.p.A.", riletta.DatiAzienda.RagioneSociale);
                Assert.Equal(2, riletta.RigheDoc.Count);
                Assert.Equal(33.0, riletta.AliquoteIvaDoc[0].Imposta);
                // Reloading from JSON must not change the generated XML, so the fields the builder
                // reads survive the round trip.
                Assert.Equal(fattura.CreaTracciatoXml(fattura), riletta.CreaTracciatoXml(riletta));
            }
            finally
            {
                File.Delete(percorso);
            }
        }
    }
}
