/*
 * Pairs an article code type with its value for COM clients. IDatiLinea holds an array of the
 * matching DatiCodiceArticolo class.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("1CC6928F-E1B7-4557-82CE-9467EED2D145"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiCodiceArticolo
    {
        string CodiceTipo { get; set; }

        string CodiceValore { get; set; }
    }
}
