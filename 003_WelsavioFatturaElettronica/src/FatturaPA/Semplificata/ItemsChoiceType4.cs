/*
 * The same three name choices and mappings as the Semplificata ItemsChoiceType3, held as a
 * separate type in the v1.0 namespace.
 */
namespace Welsavio.FatturaElettronica.FatturaPA.Semplificata
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// Like its sibling, it is left out of schemas exported from these types.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0", IncludeInSchema=false), GeneratedCode("xsd", "4.8.3928.0")]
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
