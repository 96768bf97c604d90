/*
 * List of DatiAggiuntivi exposed to COM through its interface. AddNew, ItemAt and the explicit
 * ToArray forward to List<T>, so items keep insertion order. ToArray returns a new array, and
 * replacing its slots does not change the list.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("3773E377-49D9-48A6-915E-10B92E80FB53")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.ElencoDatiAggiuntivi")]
    [ComVisible(true)]

    public class ElencoDatiAggiuntivi : List<DatiAggiuntivi>, IElencoDatiAggiuntivi
    {
        public void AddNew(DatiAggiuntivi datiAggiuntivi)
        {
            this.Add(datiAggiuntivi);
        }

        public DatiAggiuntivi ItemAt(int index)
        {
            return this[index];
        }

        DatiAggiuntivi[] IElencoDatiAggiuntivi.ToArray()
        {
            return this.ToArray();
        }
    }
}
