/*
 * A separate type with the same members and mappings as ItemsChoiceType3 in the v1.2 invoice
 * namespace, also excluded from exported schemas.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// As in the sibling, the empty part before each colon matches an element that has no
    /// namespace.
    /// </summary>
    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2", IncludeInSchema=false)]
    public enum ItemsChoiceType4
    {
        /// <remarks/>
        [XmlEnum(":Cognome")]
        Cognome,

        /// <remarks/>
        [XmlEnum(":Denominazione")]
        Denominazione,

        /// <remarks/>
        [XmlEnum(":Nome")]
        Nome,
    }
}
