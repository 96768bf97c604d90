namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// Member names are written to XML as they stand; the order fixes each underlying number, e.g.
    /// MP01 is 0.
    /// </summary>
    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum ModalitaPagamentoType
    {
        /// <remarks/>
        MP01,

        /// <remarks/>
        MP02,

        /// <remarks/>
        MP03,

        /// <remarks/>
        MP04,

        /// <remarks/>
        MP05,

        /// <remarks/>
        MP06,

        /// <remarks/>
        MP07,

        /// <remarks/>
        MP08,

        /// <remarks/>
        MP09,

        /// <remarks/>
        MP10,

        /// <remarks/>
        MP11,

        /// <remarks/>
        MP12,

        /// <remarks/>
        MP13,

        /// <remarks/>
        MP14,

        /// <remarks/>
        MP15,

        /// <remarks/>
        MP16,

        /// <remarks/>
        MP17,

        /// <remarks/>
        MP18,

        /// <remarks/>
        MP19,

        /// <remarks/>
        MP20,

        /// <remarks/>
        MP21,

        /// <remarks/>
        MP22,

        /// <remarks/>
        MP23,
    }
}
