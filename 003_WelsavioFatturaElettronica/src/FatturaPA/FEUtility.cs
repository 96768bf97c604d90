namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.Pkcs;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads and writes ordinary invoices, plain or signed (.p7m, CAdES in DER or Base64).
    /// </summary>
    [Guid("6E0B1C1D-3F3E-4C59-9B51-2D7A0F8E4C21"), ComVisible(true), ClassInterface(ClassInterfaceType.None), ProgId("DinFE.FEUtility")]
    public class FEUtility : IFEUtility
    {
        private static readonly XmlSerializer Serializzatore = new XmlSerializer(typeof(FatturaElettronicaType));
        private static readonly XmlSerializer SerializzatoreSemplificata = new XmlSerializer(typeof(Semplificata.FatturaElettronicaType));

        /// <summary>
        /// A file whose name ends in .p7m is opened as a signed file first.
        /// </summary>
        public FatturaElettronicaType FatturaElettronicaDaFileXml(string percorsoFileXml)
        {
            return FatturaElettronicaDaDatiXml(LeggiFileFattura(percorsoFileXml));
        }

        public FatturaElettronicaType FatturaElettronicaDaDatiXml(string datiXml)
        {
            using (var reader = new StringReader(PulisciXml(datiXml)))
            {
                return (FatturaElettronicaType)Serializzatore.Deserialize(reader);
            }
        }

        public void FileXmlDaFatturaElettronica(string percorsoFileXml, FatturaElettronicaType fattura)
        {
            var prefissi = new XmlSerializerNamespaces();
            prefissi.Add("p", "http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2");
            using (var writer = XmlWriter.Create(percorsoFileXml, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                Serializzatore.Serialize(writer, fattura, prefissi);
            }
        }

        /// <summary>
        /// Drops what a parser refuses: anything before the first tag (a byte order mark, bytes
        /// left by the envelope) or after the last one, and the characters that XML 1.0 forbids.
        /// </summary>
        public string PulisciXml(string xmlDaPulire)
        {
            int inizio = xmlDaPulire.IndexOf('<');
            int fine = xmlDaPulire.LastIndexOf('>');
            if (inizio >= 0 && fine > inizio)
                xmlDaPulire = xmlDaPulire.Substring(inizio, fine - inizio + 1);
            return Regex.Replace(xmlDaPulire, @"[^\u0009\u000A\u000D\u0020-\uFFFD]", "");
        }

        /// <summary>
        /// Returns the XML signed in a .p7m file, DER or Base64 (with or without PEM lines). With
        /// convalidaFirma the signature is checked against the content and the signer's
        /// certificate; the certificate chain is not, so a bad signature throws
        /// CryptographicException.
        /// </summary>
        public string LeggiFileFirmato(string percorsoFile, bool convalidaFirma = false)
        {
            return ContenutoFirmato(File.ReadAllBytes(percorsoFile), convalidaFirma);
        }

        internal static string ContenutoFirmato(byte[] dati, bool convalidaFirma = false)
        {
            // DER begins with a SEQUENCE tag; anything else is taken as Base64 text.
            if (dati.Length > 0 && dati[0] != 0x30)
                dati = Convert.FromBase64String(Regex.Replace(Encoding.ASCII.GetString(dati), "-----[^-]*-----", ""));
            var cms = new SignedCms();
            cms.Decode(dati);
            if (convalidaFirma)
                cms.CheckSignature(true);
            return TestoXml(cms.ContentInfo.Content);
        }

        /// <summary>
        /// XML bytes as text: a byte order mark picks the encoding, UTF-8 otherwise.
        /// </summary>
        internal static string TestoXml(byte[] dati)
        {
            using (var reader = new StreamReader(new MemoryStream(dati), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The flat document of an invoice file, ordinary or simplified, plain or signed;
        /// semplificata says which format the file holds.
        /// </summary>
        internal DatiDocumento DatiDocumentoDaFile(string percorsoXml, int idFattura, DateTime dataRicezione, out bool semplificata)
        {
            return DatiDocumentoDaXml(LeggiFileFattura(percorsoXml), idFattura, dataRicezione, out semplificata);
        }

        internal DatiDocumento DatiDocumentoDaXml(string xml, int idFattura, DateTime dataRicezione, out bool semplificata)
        {
            semplificata = xml.Contains("FatturaElettronicaSemplificata");
            if (!semplificata)
                return DatiDocumento.ConvertiDatiFattura(FatturaElettronicaDaDatiXml(xml), idFattura, 0, dataRicezione);
            using (var reader = new StringReader(PulisciXml(xml)))
            {
                return DatiDocumento.ConvertiDatiFattura((Semplificata.FatturaElettronicaType)SerializzatoreSemplificata.Deserialize(reader), idFattura, 0, dataRicezione);
            }
        }

        /// <summary>
        /// The XML text of an invoice file, plain or signed; a byte order mark picks the encoding.
        /// </summary>
        internal string LeggiFileFattura(string percorsoFile)
        {
            return percorsoFile.EndsWith(".p7m", StringComparison.OrdinalIgnoreCase) ? LeggiFileFirmato(percorsoFile) : File.ReadAllText(percorsoFile);
        }
    }
}
