/*
 * Plain data record with no logic, gathered in ElencoDatiAggiuntivi and carried by TestataDoc. It
 * is written out only when the whole document is passed to the XML or JSON export.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("9229c7ec-a020-49db-8e12-38af8db63343")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.DatiAggiuntivi")]
    [ComVisible(true)]
    public class DatiAggiuntivi
        : IDatiAggiuntivi
    {
        public byte Tipo { get; set; }
        public string RifNRiga { get; set; }
        public string Ndocumento { get; set; }
        /// <summary>
        /// If never set, this stays DateTime.MinValue.
        /// </summary>
        public DateTime DataDocumento { get; set; }
        public string NumItem { get; set; }
        public string CodiceCommessaConvenzione { get; set; }
        public string CodiceCUP { get; set; }
        public string CodiceCIG { get; set; }
    }
}
