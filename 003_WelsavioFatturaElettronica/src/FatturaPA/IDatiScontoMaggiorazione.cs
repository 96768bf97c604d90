/*
 * Describes one discount or surcharge on a line as a dual COM interface: Tipo as a string, with a
 * percentage and an amount as doubles.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    [Guid("C6B879A6-2C64-43A5-B76B-DDF40378EA2E"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiScontoMaggiorazione
    {
        string Tipo { get; set; }

        double Percentuale { get; set; }

        double Importo { get; set; }
    }
}
