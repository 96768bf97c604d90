/*
 * List of RigaDoc body lines in insertion order, wrapped for COM with AddNew, ItemAt and an
 * explicit ToArray. ControlloDatiFattura reports a missing body when the list is null or empty.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("924E0D95-D9DB-49F4-A84F-F26B3F848C38")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.RigheDoc")]
    [ComVisible(true)]

    public class RigheDoc : List<RigaDoc>, IRigheDoc
    {
        public void AddNew(RigaDoc rigaDoc)
        {
            this.Add(rigaDoc);
        }

        public RigaDoc ItemAt(int index)
        {
            return this[index];
        }

        RigaDoc[] IRigheDoc.ToArray()
        {
            return this.ToArray();
        }
    }
}
