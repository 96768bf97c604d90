/*
 * List of ScadenzaDoc instalments exposed through a COM interface. AddNew appends, and ItemAt
 * indexes from 0 and throws for out-of-range positions. The explicit ToArray returns a fresh array
 * from List<T>.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("8732DB68-30F5-4F58-96F2-045E908BA9CF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.ScadenzeDoc")]
    [ComVisible(true)]

    public class ScadenzeDoc : List<ScadenzaDoc>, IScadenzeDoc
    {
        public void AddNew(ScadenzaDoc scadenzaDoc)
        {
            this.Add(scadenzaDoc);
        }

        public ScadenzaDoc ItemAt(int index)
        {
            return this[index];
        }

        ScadenzaDoc[] IScadenzeDoc.ToArray()
        {
            return this.ToArray();
        }
    }
}
