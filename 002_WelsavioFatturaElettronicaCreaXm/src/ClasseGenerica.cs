/*
 * A general-purpose record with six slots each of text, integer, double, date and flag, none of
 * them validated. TestataDoc and RigaDoc hold lists of these for several groups of data. Nothing
 * here fixes what each slot means, so the meaning comes from whoever fills and reads a given list.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("EBC92480-B1E4-4032-9ADD-1BEFDC88BE44")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.ClasseGenerica")]
    [ComVisible(true)]
    public class ClasseGenerica
        : IClasseGenerica
    {
        public string Testo1 { get; set; }
        public string Testo2 { get; set; }
        public string Testo3 { get; set; }
        public string Testo4 { get; set; }
        public string Testo5 { get; set; }
        public string Testo6 { get; set; }
        public int Intero1 { get; set; }
        public int Intero2 { get; set; }
        public int Intero3 { get; set; }
        public int Intero4 { get; set; }
        public int Intero5 { get; set; }
        public int Intero6 { get; set; }
        public double Double1 { get; set; }
        public double Double2 { get; set; }
        public double Double3 { get; set; }
        public double Double4 { get; set; }
        public double Double5 { get; set; }
        public double Double6 { get; set; }
        /// <summary>
        /// Dates that are never set stay DateTime.MinValue, and that is what the JSON written by
        /// CreaJson will show.
        /// </summary>
        public DateTime Data1 { get; set; }
        public DateTime Data2 { get; set; }
        public DateTime Data3 { get; set; }
        public DateTime Data4 { get; set; }
        public DateTime Data5 { get; set; }
        public DateTime Data6 { get; set; }
        /// <summary>
        /// The flags are bytes, not bools, so values other than 0 and 1 are accepted as they are.
        /// </summary>
        public byte Boolean1 { get; set; }
        public byte Boolean2 { get; set; }
        public byte Boolean3 { get; set; }
        public byte Boolean4 { get; set; }
        public byte Boolean5 { get; set; }
        public byte Boolean6 { get; set; }
      }
}
