/*
 * Wraps List<AliquotaIvaDoc> with non-generic add, index and array methods, so COM callers working
 * through the interface can fill and read the VAT summary entries.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("AF86EF5F-AE14-49A6-8A2C-C782B0CA5391")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.AliquoteIvaDoc")]
    [ComVisible(true)]

    public class AliquoteIvaDoc : List<AliquotaIvaDoc>, IAliquoteIvaDoc
    {
        public void AddNew(AliquotaIvaDoc aliquotaIvaDoc)
        {
            this.Add(aliquotaIvaDoc);
        }

        public AliquotaIvaDoc ItemAt(int index)
        {
            return this[index];
        }

        /// <summary>
        /// This is an explicit implementation, so this.ToArray() inside it resolves to
        /// List&lt;T&gt;.ToArray. It returns a new array rather than calling itself.
        /// </summary>
        AliquotaIvaDoc[] IAliquoteIvaDoc.ToArray()
        {
            return this.ToArray();
        }
    }
}
