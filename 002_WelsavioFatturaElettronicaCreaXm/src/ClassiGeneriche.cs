/*
 * Collection of ClasseGenerica records behind a COM-visible interface, used for several lists on
 * TestataDoc and RigaDoc. AddNew, ItemAt and ToArray just forward to List<T>.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("A1AC2F9A-C5E1-4803-BBE7-E003786A8847")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.ClassiGeneriche")]
    [ComVisible(true)]

    public class ClassiGeneriche : List<ClasseGenerica>, IClassiGeneriche
    {
        public void AddNew(ClasseGenerica classegenerica)
        {
            this.Add(classegenerica);
        }

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public ClasseGenerica ItemAt(int index)
        {
            return this[index];
        }

        ClasseGenerica[] IClassiGeneriche.ToArray()
        {
            return this.ToArray();
        }
    }
}
