/*
 * Has the same members and mappings as the FatturaPA ItemsChoiceType2, repeated in the
 * Semplificata namespace so the simplified types carry their own copy. It names the
 * key-information element a value holds.
 */
namespace Welsavio.FatturaElettronica.FatturaPA.Semplificata
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// Item's "##any:" mapping stands for a signature key element from any namespace.
    /// </summary>
    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
    public enum ItemsChoiceType2
    {
        /// <remarks/>
        [XmlEnum("##any:")]
        Item,

        /// <remarks/>
        KeyName,

        /// <remarks/>
        KeyValue,

        /// <remarks/>
        MgmtData,

        /// <remarks/>
        PGPData,

        /// <remarks/>
        RetrievalMethod,

        /// <remarks/>
        SPKIData,

        /// <remarks/>
        X509Data,
    }
}
