/*
 * Single-member enum in the simplified v1.0 namespace. FSM10 is the only transmission format value
 * it can serialize or parse.
 */
namespace Welsavio.FatturaElettronica.FatturaPA.Semplificata
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public enum FormatoTrasmissioneType
    {
        /// <remarks/>
        FSM10,
    }
}
