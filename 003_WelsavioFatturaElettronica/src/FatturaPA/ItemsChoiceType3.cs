/*
 * Tells which of Cognome, Denominazione or Nome a name value holds in the v1.2 invoice namespace.
 * It is left out of exported schemas.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// Each XmlEnum value has an empty namespace before the colon, which pairs the member with an
    /// element that has no namespace.
    /// </summary>
    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2", IncludeInSchema=false)]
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
