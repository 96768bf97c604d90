/*
 * Renders FatturaPA invoice XML as HTML by passing it through FEUtility.PulisciXml and applying an
 * XSLT style sheet embedded in the assembly. A stileHtml of 0 selects
 * FoglioStileAssoSoftware23102020.xsl, and any other value selects FatturaOrdinaria.xsl.
 * GeneraHtml transforms the whole document into a string, while GeneraHtmlSenzaAllegati first
 * empties every Attachment element so attachment payloads never reach the transform, then collects
 * UTF-8 output through a memory stream. Both methods return an empty string for null or empty
 * input.
 */
using Welsavio.FatturaElettronica.FatturaPA;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;
using System.Text.RegularExpressions;

namespace Welsavio.FatturaElettronica
{
    public static class FatturaHtmlGenerator
    {
        public static string GeneraHtml(string xml, int stileHtml)
        {
            if (string.IsNullOrEmpty(xml))
                return "";
            var assembly = Assembly.GetExecutingAssembly();
            //http://www.fatturapa.gov.it/export/fatturazione/it/a-7.htm
            FEUtility fe = new FEUtility();
            using (var stringReader = new StringReader(fe.PulisciXml(xml)))
            {
                using (var xmlReader = XmlReader.Create(stringReader))
                { 
                    // The resource name is built from the namespace, the XSLT folder and the file
                    // name; if it does not match an embedded resource, GetManifestResourceStream
                    // returns null and XmlReader.Create throws.
                    using (Stream stream = assembly.GetManifestResourceStream("Welsavio.FatturaElettronica.XSLT." + (stileHtml == 0 ? "FoglioStileAssoSoftware23102020" : "FatturaOrdinaria") + ".xsl"))
                    {
                        using (XmlReader xslReader = XmlReader.Create(stream))
                        {
                            using (StringWriter stringWriter = new StringWriter())
                            {
                                using (XmlWriter writer = XmlWriter.Create(stringWriter))
                                {
                                    // The style sheet is loaded and compiled again on every call;
                                    // nothing is cached between calls.
                                    XslCompiledTransform xslt = new XslCompiledTransform();
                                    xslt.Load(xslReader);
                                    xslt.Transform(xmlReader, writer);
                                    // Flushing before ToString makes sure output still buffered in
                                    // the XmlWriter is included in the returned HTML.
                                    writer.Flush();
                                    return stringWriter.ToString();
                                }
                            }
                        }
                    }
                }
            }
        }

        public static string GeneraHtmlSenzaAllegati(string xml, int stileHtml)
        {
            if (string.IsNullOrEmpty(xml))
                return "";

            FEUtility fe = new FEUtility();

            xml = fe.PulisciXml(xml);
            // Singleline lets .*? span newlines, and the lazy match stops at the first closing
            // tag, so two attachments become two empty elements instead of one. Only tags written
            // exactly as <Attachment> without attributes or a prefix are matched.
            xml = Regex.Replace(xml, "<Attachment>.*?</Attachment>", "<Attachment></Attachment>", RegexOptions.Singleline);

            var assembly = Assembly.GetExecutingAssembly();
            using (var stringReader = new StringReader(xml))
            {
                using (var xmlReader = XmlReader.Create(stringReader))
                {
                    using (Stream stream = assembly.GetManifestResourceStream("Welsavio.FatturaElettronica.XSLT." + (stileHtml == 0 ? "FoglioStileAssoSoftware23102020" : "FatturaOrdinaria") + ".xsl"))
                    {
                        using (XmlReader xslReader = XmlReader.Create(stream))
                        {
                            using (MemoryStream outputStream = new MemoryStream())
                            {
                                using (XmlTextWriter writer = new XmlTextWriter(outputStream, System.Text.Encoding.UTF8))
                                {
                                    using (StreamReader reader = new StreamReader(outputStream, System.Text.Encoding.UTF8))
                                    {
                                        XslCompiledTransform xslt = new XslCompiledTransform();
                                        xslt.Load(xslReader);
                                        xslt.Transform(xmlReader, writer);
                                        // The writer leaves the stream positioned at its end, so
                                        // it is rewound before reading; otherwise ReadToEnd would
                                        // return an empty string.
                                        outputStream.Position = 0;
                                        return reader.ReadToEnd();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
