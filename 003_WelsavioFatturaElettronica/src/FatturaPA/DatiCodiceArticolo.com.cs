/*
 * Flat, COM-creatable article code of an invoice line, with the same two fields as
 * CodiceArticoloType.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true)]
    [Guid("1CAAF724-E633-41C5-9482-505A06B5D2BF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.DatiCodiceArticolo")]
    public class DatiCodiceArticolo : IDatiCodiceArticolo
    {
        public string CodiceTipo { get; set; }
        public string CodiceValore { get; set; }
    }
}
