/*
 * Holds one entry of a document's VAT summary as plain settable values with no logic of its own.
 * Entries are collected in AliquoteIvaDoc and travel with the document through
 * TestataDoc.AliquoteIvaDoc.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Runtime.InteropServices;
using Welsavio.Utility;


namespace Welsavio.FatturaElettronicaCreaXml
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach these members only through the implemented
    /// interface.
    /// </summary>
    [Guid("7fa6941c-042b-4338-b9d5-b01a474b7fc8")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.AliquotaIvaDoc")]
    [ComVisible(true)]

    public class AliquotaIvaDoc : IAliquotaIvaDoc
    {
        public string CodIva { get; set; }
        public double Imponibile { get; set; }
        public double Imposta { get; set; }
        public string DesIva { get; set; }
        public string Omaggi { get; set; }
        public double Aliquota { get; set; }
        public string NaturaPA { get; set; }
        public bool SplitPayment { get; set; }
        public double ScontoCalce { get; set; }
        public string EsigibilitaIVA { get; set; }
    }
}
