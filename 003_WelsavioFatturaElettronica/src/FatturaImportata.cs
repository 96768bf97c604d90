/*
 * Record of one imported invoice made visible to COM: intermediary id, SDI id, company name and
 * tax code, document date, amount, number, receipt date, XML file name and a numeric state.
 * AutoDual makes the class interface expose these properties directly to COM clients.
 */
namespace Welsavio.FatturaElettronica
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("6F9619FF-8B86-D011-B42D-00C04FC964FF")]
    public class FatturaImportata
    {
        public int IdIntermediario { get; set; }

        public string IdSDI { get; set; }

        public string RagioneSociale { get; set; }

        public string CodiceFiscale { get; set; }

        public DateTime DataDocumento { get; set; }

        public decimal ImportoFattura { get; set; }

        public string Numero { get; set; }

        public DateTime DataRicezione { get; set; }

        public string NomeFileXml { get; set; }

        public int Stato { get; set; }
    }
}
