/*
 * Converts invoices between XML and the FatturaElettronicaType object for COM clients. It loads
 * from a file path or an XML string, saves to a file, cleans an XML string and reads a signed
 * file.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("FABC3E8C-A711-478B-9BE2-DC1BE16F0F91"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IFEUtility
    {
        FatturaElettronicaType FatturaElettronicaDaFileXml(string percorsoFileXml);

        FatturaElettronicaType FatturaElettronicaDaDatiXml(string datiXml);

        void FileXmlDaFatturaElettronica(string percorsoFileXml, FatturaElettronicaType fattura);

        string PulisciXml(string xmlDaPulire);

        /// <summary>
        /// convalidaFirma is optional and defaults to false, so COM callers may leave it out.
        /// </summary>
        string LeggiFileFirmato(string percorsoFile, bool convalidaFirma = false);
    }
}
