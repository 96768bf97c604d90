/*
 * Declares a COM dual interface for a general-purpose record of numbered slots: six each of text,
 * integer, double, date and byte flag, all readable and writable. Lists of ClasseGenerica objects,
 * managed through IClassiGeneriche, are exposed by ITestataDoc and IRigaDoc under names such as
 * CodiciArticolo and Allegati.
 */
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.

    [ComVisible(true)]
    [Guid("B0D2EDA9-5FF0-40BD-9E44-785221BB97C4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IClasseGenerica
    {
        string Testo1 { get; set; }
        string Testo2 { get; set; }
        string Testo3 { get; set; }
        string Testo4 { get; set; }
        string Testo5 { get; set; }
        string Testo6 { get; set; }
        int Intero1 { get; set; }
        int Intero2 { get; set; }
        int Intero3 { get; set; }
        int Intero4 { get; set; }
        int Intero5 { get; set; }
        int Intero6 { get; set; }
        double Double1 { get; set; }
        double Double2 { get; set; }
        double Double3 { get; set; }
        double Double4 { get; set; }
        double Double5 { get; set; }
        double Double6 { get; set; }
        System.DateTime Data1 { get; set; }
        System.DateTime Data2 { get; set; }
        System.DateTime Data3 { get; set; }
        System.DateTime Data4 { get; set; }
        System.DateTime Data5 { get; set; }
        System.DateTime Data6 { get; set; }
        /// <summary>
        /// The BooleanN slots are typed byte, so a caller can set any value from 0 to 255; nothing
        /// here limits them to two states.
        /// </summary>
        byte Boolean1 { get; set; }
        byte Boolean2 { get; set; }
        byte Boolean3 { get; set; }
        byte Boolean4 { get; set; }
        byte Boolean5 { get; set; }
        byte Boolean6 { get; set; }
    }
}
