/*
 * One instalment record tagged with the document id, held as plain data and collected in
 * ScadenzeDoc. Nothing here checks that instalments add up to any document total.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("02c6003e-2e61-4200-bdda-8482f9021672")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.ScadenzaDoc")]
    [ComVisible(true)]

    public class ScadenzaDoc : IScadenzaDoc
    {
        #region Properties

        public int IdDoc { get; set; }
        public double ImportoRata { get; set; }
        public DateTime ScadenzaRata{ get; set; }
        #endregion
    }
}
