/*
 * Names which key-information element of an XML Digital Signature a choice value holds.
 * IncludeInSchema=false keeps it out of exported schemas.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// Item, mapped to "##any:", stands for an element from any namespace that none of the named
    /// members covers.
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
