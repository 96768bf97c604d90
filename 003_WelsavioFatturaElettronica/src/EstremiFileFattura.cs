/*
 * Pairs an invoice id with its XML file name; with ClassInterfaceType.None, COM clients see only
 * IEstremiFileFattura.
 */
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica
{
    [ComVisible(true)]
    [Guid("0812D554-FBD3-4400-A7AF-7EFF48F68A74")]
    [ClassInterface(ClassInterfaceType.None)]
    public class EstremiFileFattura : IEstremiFileFattura
    {
        public int IdFattura { get; set; }

        public string NomeFileXml { get; set; }
    }
}
