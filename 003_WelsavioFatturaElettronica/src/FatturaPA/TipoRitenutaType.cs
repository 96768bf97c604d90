/*
 * Lists the six withholding type codes, RT01 to RT06, in the v1.2 invoice namespace. Their
 * underlying values run from 0 to 5 in that order.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoRitenutaType
    {
        /// <remarks/>
        RT01,

        /// <remarks/>
        RT02,

        /// <remarks/>
        RT03,

        /// <remarks/>
        RT04,

        /// <remarks/>
        RT05,

        /// <remarks/>
        RT06,
    }
}
