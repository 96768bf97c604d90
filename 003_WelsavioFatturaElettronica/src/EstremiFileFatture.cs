/*
 * List of invoice id and XML file name pairs made visible to COM, with IEstremiFileFatture
 * exposing simple add, indexed read and array copy over the generic list.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica
{
    [ComVisible(true)]
    [Guid("273B56BF-8F23-4551-BCAA-3C8922682689")]
    [ClassInterface(ClassInterfaceType.None)]
    public class EstremiFileFatture : System.Collections.Generic.List<EstremiFileFattura> , IEstremiFileFatture
    {
        public void AddNew(int idFattura, string nomeFileXml)
        {
            Add(new EstremiFileFattura() { IdFattura = idFattura, NomeFileXml = nomeFileXml });
        }

        public EstremiFileFattura ItemAt(int index)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list
            // indexer.
            return this[index];
        }

        EstremiFileFattura[] IEstremiFileFatture.ToArray()
        {
            return ToArray();
        }
    }
}
