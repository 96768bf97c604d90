/*
 * Exercises the invoice library's reading, writing and rendering against two sample XML files in
 * the Dati folder beside the test binaries: an ordinary invoice, which also has a signed .p7m
 * twin, and a simplified one. Each test reads a sample through FEUtility, FatturaHtmlGenerator or
 * an XmlSerializer. It then checks the deserialized objects, a rewritten file, the generated HTML
 * or the flat DatiDocumento that ConvertiDatiFattura builds. Files the tests write get fresh
 * temporary names and are deleted in finally blocks, so tests share no state. Dati and the two
 * file-name constants are internal so the other test classes in this assembly reuse them.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welsavio.FatturaElettronica.FatturaPA;
using Xunit;
using Semplificata = Welsavio.FatturaElettronica.FatturaPA.Semplificata;

namespace Welsavio.FatturaElettronica.Tests
{
    public class FatturaPATests
    {
        /// <summary>
        /// Resolves a sample name against the test output directory rather than the working
        /// directory, which test runners set differently.
        /// </summary>
        internal static string Dati(string nome) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dati", nome);

        internal const string Ordinaria = "IT01234567890_FPR01.xml";
        internal const string Semplificata = "IT09876543210_FSM01.xml";

        /// <summary>
        /// A GUID-based name in the system temp folder, so tests running at the same time do not
        /// write to the same file.
        /// </summary>
        private static string FileTemporaneo(string estensione) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + estensione);

        [Fact]
        public void FEUtility_LeggeLaFatturaELaRiscrive()
        {
            var fe = new FEUtility();
            FatturaElettronicaType fattura = fe.FatturaElettronicaDaFileXml(Dati(Ordinaria));
            Assert.Equal("Fornitore Prova S.r.l.", fattura.FatturaElettronicaHeader.CedentePrestatore.DatiAnagrafici.Anagrafica.Items[0]);
            Assert.Equal(2, fattura.FatturaElettronicaBody[0].DatiBeniServizi.DettaglioLinee.Length);
            Assert.Equal("dettaglio.txt", fattura.FatturaElettronicaBody[0].Allegati[0].NomeAttachment);

            string copia = FileTemporaneo(".xml");
            try
            {
                // The assertions below fix the output format: a prefixed root, unqualified
                // children, date-only values and no element for an unset optional value.
                fe.FileXmlDaFatturaElettronica(copia, fattura);
                XElement radice = XDocument.Load(copia).Root;
                Assert.Equal("p", radice.GetPrefixOfNamespace(radice.Name.Namespace));
                // The header is unqualified even though the root is prefixed, so elements found by
                // local name alone must match.
                Assert.Equal("", radice.Element("FatturaElettronicaHeader").Name.NamespaceName);
                // Data must be written as a date with no time part; a full DateTime string would
                // fail this equality.
                Assert.Equal("2026-11-20", radice.Descendants("Data").First().Value);
                // Only one Quantita exists in the whole file because the second detail line has
                // none, so an optional value left unset must be omitted rather than written as an
                // empty element.
                Assert.Null(radice.Descendants("Quantita").Skip(1).FirstOrDefault());

                // Round trip: re-reading the written file must give back the customer's two name
                // items, the same attachment bytes and the second summary's nature, where the XML
                // code N2.2 maps to the enum member N22.
                FatturaElettronicaType riletta = fe.FatturaElettronicaDaFileXml(copia);
                Assert.Equal(new[] { "Mario", "Rossi" }, riletta.FatturaElettronicaHeader.CessionarioCommittente.DatiAnagrafici.Anagrafica.Items);
                Assert.Equal(fattura.FatturaElettronicaBody[0].Allegati[0].Attachment, riletta.FatturaElettronicaBody[0].Allegati[0].Attachment);
                Assert.Equal(NaturaType.N22, riletta.FatturaElettronicaBody[0].DatiBeniServizi.DatiRiepilogo[1].Natura);
            }
            finally
            {
                File.Delete(copia);
            }
        }

        [Fact]
        public void FEUtility_LeggeIlFileFirmato_DEReBase64_ConvalidandoLaFirma()
        {
            var fe = new FEUtility();
            string originale = File.ReadAllText(Dati(Ordinaria));
            // Passing true verifies the signature, and the text returned must equal the unsigned
            // sample exactly, so the envelope wraps the same XML.
            Assert.Equal(originale, fe.LeggiFileFirmato(Dati(Ordinaria + ".p7m"), true));
            // FatturaElettronicaDaFileXml is given the .p7m path directly, so it must detect and
            // unwrap the signed form on its own.
            Assert.Equal("FPR 1/26", fe.FatturaElettronicaDaFileXml(Dati(Ordinaria + ".p7m")).FatturaElettronicaBody[0].DatiGenerali.DatiGeneraliDocumento.Numero);

            string base64 = FileTemporaneo(".p7m");
            try
            {
                // The same signed bytes are re-encoded as Base64 text with a line break every 76
                // characters, so LeggiFileFirmato must recognise and decode this text form as well
                // as raw binary before verifying.
                File.WriteAllText(base64, Convert.ToBase64String(File.ReadAllBytes(Dati(Ordinaria + ".p7m")), Base64FormattingOptions.InsertLineBreaks));
                Assert.Equal(originale, fe.LeggiFileFirmato(base64, true));
            }
            finally
            {
                File.Delete(base64);
            }
        }

        [Fact]
        public void FEUtility_FirmaNonValida_SiScopreSoloConvalidando()
        {
            byte[] firmato = File.ReadAllBytes(Dati(Ordinaria + ".p7m"));
            // Finds a line description inside the signed bytes and changes its first letter, so
            // the content differs while the envelope still parses.
            int posizione = IndiceDi(firmato, Encoding.ASCII.GetBytes("Manutenzione caldaia"));
            firmato[posizione] = (byte)'P';
            string alterato = FileTemporaneo(".p7m");
            try
            {
                File.WriteAllBytes(alterato, firmato);
                var fe = new FEUtility();
                // Without verification the altered content is returned as is, so tampering goes
                // unnoticed on this path.
                Assert.Contains("Panutenzione caldaia", fe.LeggiFileFirmato(alterato));
                // With verification the check fails; ThrowsAny also accepts subclasses of
                // CryptographicException.
                Assert.ThrowsAny<CryptographicException>(() => fe.LeggiFileFirmato(alterato, true));
            }
            finally
            {
                File.Delete(alterato);
            }
        }

        /// <summary>
        /// Linear search for the first occurrence of a byte sequence. The bound i &lt;= dati.Length
        /// - cercato.Length still finds a match ending on the last byte, and the loop does not run
        /// at all when cercato is longer. It throws instead of returning an index, so a sample
        /// without the text fails with a clear message.
        /// </summary>
        private static int IndiceDi(byte[] dati, byte[] cercato)
        {
            for (int i = 0; i <= dati.Length - cercato.Length; i++)
                if (dati.Skip(i).Take(cercato.Length).SequenceEqual(cercato))
                    return i;
            throw new InvalidOperationException("non trovato");
        }

        [Fact]
        public void FEUtility_PulisciXml_TogliCiòCheIlParserRifiuta()
        {
            // The input mixes a byte-order mark, NUL characters, text before the first '<', a
            // control character inside an element and trailing CR/LF. The expected "<a>xy</a>"
            // shows that all of these are dropped while the element text around the control
            // character is kept.
            string xml = "\uFEFF\0garbage<a>x\u0001y</a>\r\n\0";
            Assert.Equal("<a>xy</a>", new FEUtility().PulisciXml(xml));
        }

        /// <summary>
        /// Each row pairs a style number with a string that only that style's template emits.
        /// </summary>
        [Theory]
        [InlineData(0, "AssoSoftware")]
        [InlineData(1, "<title>Fattura elettronica</title>")]
        public void GeneraHtml_ConESenzaAllegati_MostraIDatiDellaFattura(int stile, string segno)
        {
            string xml = File.ReadAllText(Dati(Ordinaria));
            // Both variants must show the same invoice data, and the attachment's file name
            // appears even in the variant without attachments.
            foreach (string html in new[] { FatturaHtmlGenerator.GeneraHtml(xml, stile), FatturaHtmlGenerator.GeneraHtmlSenzaAllegati(xml, stile) })
            {
                Assert.Contains(segno, html);
                Assert.Contains("TD01 n. FPR 1/26 del 2026-11-20", html);
                Assert.Contains("Fornitore Prova S.r.l.", html);
                Assert.Contains("Mario Rossi", html);
                Assert.Contains("Manutenzione caldaia", html);
                // Amounts are expected with two decimals and a point as separator, inside their
                // own table cell.
                Assert.Contains("<td>19.80</td>", html);
                Assert.Contains("IT60X0542811101000000123456", html);
                Assert.Contains("dettaglio.txt", html);
            }
            // The simplified format is rendered too, and its line description must appear.
            Assert.Contains("Pranzo di lavoro", FatturaHtmlGenerator.GeneraHtml(File.ReadAllText(Dati(Semplificata)), stile));
            // Null XML yields an empty string rather than an exception.
            Assert.Equal("", FatturaHtmlGenerator.GeneraHtml(null, stile));
        }

        [Fact]
        public void ConvertiDatiFattura_Ordinaria()
        {
            FatturaElettronicaType fattura = new FEUtility().FatturaElettronicaDaFileXml(Dati(Ordinaria));
            // The three extra arguments become the record id, the SDI id and the receipt date; the
            // SDI id 123456789 comes back as the string "123456789".
            DatiDocumento doc = DatiDocumento.ConvertiDatiFattura(fattura, 7, 123456789L, new DateTime(2026, 11, 21));

            // TipoDocumento is a readable label while TD keeps the raw code; 132.0 is
            // ImportoTotaleDocumento converted to double.
            Assert.Equal(("Fattura", "TD01", "FPR 1/26", 132.0, "123456789"), (doc.TipoDocumento, doc.TD, doc.Numero, doc.ImportoTotaleDocumento, doc.IdSDI));
            Assert.Equal(("Fornitore Prova S.r.l.", "01234567890", "info@fornitore.example"), (doc.Fornitore.Denominazione, doc.Fornitore.PartitaIVA, doc.Fornitore.Email));
            // A customer identified as a person has no VAT number, so PartitaIVA stays null rather
            // than empty.
            Assert.Equal(("Mario", "Rossi", null, "RSSMRA80A01H501U"), (doc.Cliente.Nome, doc.Cliente.Cognome, doc.Cliente.PartitaIVA, doc.Cliente.CodiceFiscale));

            Assert.Equal(2, doc.Calce.Length);
            // Coded fields come back as "code - description" text. A field that a summary lacks
            // stays null, so the second summary, which has a nature, has no EsigibilitaIVA.
            Assert.Equal(("I - IVA ad esigibilità immediata", null), (doc.Calce[0].EsigibilitaIVA, doc.Calce[0].Natura));
            Assert.Equal(("N2.2 - Non soggette - altri casi", null, "Escluso art. 15"), (doc.Calce[1].Natura, doc.Calce[1].EsigibilitaIVA, doc.Calce[1].RiferimentoNormativo));

            DatiPagamento pagamento = Assert.Single(doc.Pagamenti);
            // Unlike the null fields of the summaries, the absent DataRiferimentoTerminiPagamento
            // comes back as an empty string, and dates are strings here.
            Assert.Equal(("TP02", "Pagamento completo", "MP05", "Bonifico", "2026-12-31", "", 132.0), (pagamento.CondizioniPagamento, pagamento.CondizioniPagamentoDescrizione, pagamento.ModalitaPagamento, pagamento.ModalitaPagamentoDescrizione, pagamento.DataScadenzaPagamento, pagamento.DataRiferimentoTerminiPagamento, pagamento.ImportoPagamento));
            Assert.Empty(doc.Ritenute);
            Assert.Empty(doc.CassePrevidenziali);

            DatiLinea prima = doc.Righe[0], seconda = doc.Righe[1];
            Assert.Equal(("INTERNO", "ART-01", 2.0, "", 90.0), (prima.CodiceArticoloTipo, prima.CodiceArticoloValore, prima.Quantita, prima.Natura, prima.PrezzoTotale));
            // The discount gives a percentage and no amount, so Importo defaults to 0.0 rather
            // than being derived from the percentage.
            Assert.Equal(("SC", 10.0, 0.0), (prima.ScontiMaggiorazioni[0].Tipo, prima.ScontiMaggiorazioni[0].Percentuale, prima.ScontiMaggiorazioni[0].Importo));
            // An absent numeric reference becomes 0.0, while the reference date stays a yyyy-MM-dd
            // string.
            Assert.Equal(("COMMESSA", "C-7", 0.0, "2026-11-01"), (prima.AltriDatiGestionali[0].TipoDato, prima.AltriDatiGestionali[0].RiferimentoTesto, prima.AltriDatiGestionali[0].RiferimentoNumero, prima.AltriDatiGestionali[0].RiferimentoData));
            // Absent optional elements: no quantity, code, discount or period on the second line.
            Assert.Equal(("N2.2", 0.0, "", "", ""), (seconda.Natura, seconda.Quantita, seconda.CodiceArticoloTipo, seconda.DataInizioPeriodo, seconda.TipoCessionePrestazione));
            Assert.Empty(seconda.ScontiMaggiorazioni);
            Assert.Empty(seconda.CodiciArticolo);
        }

        [Fact]
        public void ConvertiDatiFattura_Semplificata()
        {
            Semplificata.FatturaElettronicaType fattura;
            // The simplified format has its own type in another namespace and is deserialized
            // directly, because FatturaElettronicaDaFileXml returns the ordinary type.
            using (var reader = File.OpenText(Dati(Semplificata)))
                fattura = (Semplificata.FatturaElettronicaType)new XmlSerializer(typeof(Semplificata.FatturaElettronicaType)).Deserialize(reader);

            // An overload of ConvertiDatiFattura for the simplified type, here with SDI id 0.
            DatiDocumento doc = DatiDocumento.ConvertiDatiFattura(fattura, 8, 0, new DateTime(2026, 11, 23));

            // TD is null for this format while TipoDocumento still reads "Fattura", and Data is
            // compared as a DateTime.
            Assert.Equal(("Fattura", null, "S-15", new DateTime(2026, 11, 22)), (doc.TipoDocumento, doc.TD, doc.Numero, doc.Data));
            Assert.Equal(("Bar Centrale S.n.c.", "09876543210", "Milano"), (doc.Fornitore.Denominazione, doc.Fornitore.PartitaIVA, doc.Fornitore.Comune));
            Assert.Equal(("Fornitore Prova S.r.l.", "01234567890", "Torino"), (doc.Cliente.Denominazione, doc.Cliente.PartitaIVA, doc.Cliente.Comune));
            Assert.Equal(2, doc.Calce.Length);
            // The first summary carries a 22% rate over a taxable 61.0 with no nature; the second
            // is exempt, with a nature text starting with the code N1.
            Assert.Equal((22.0, 61.0, null), (doc.Calce[0].AliquotaIva, doc.Calce[0].ImponibileImporto, doc.Calce[0].Natura));
            Assert.StartsWith("N1 - ", doc.Calce[1].Natura);
            // The simplified conversion fills neither detail lines nor payments, leaving them
            // empty arrays rather than null.
            Assert.Empty(doc.Righe);
            Assert.Empty(doc.Pagamenti);
        }
    }
}
