/*
 * Choice among Cognome, Denominazione and Nome for the simplified v1.0 namespace. It is excluded
 * from exported schemas.
 */
namespace Welsavio.FatturaElettronica.FatturaPA.Semplificata
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// Each XmlEnum value has an empty namespace before the colon, so it matches an element that
    /// has no namespace.
    /// </summary>
    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0", IncludeInSchema=false)]
    public enum ItemsChoiceType3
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
