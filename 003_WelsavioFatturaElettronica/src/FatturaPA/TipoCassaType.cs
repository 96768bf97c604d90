namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// Underlying numbers follow declaration order, e.g. TC01 is 0; insert nothing in the middle if
    /// numbers are stored.
    /// </summary>
    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoCassaType
    {
        /// <remarks/>
        TC01,

        /// <remarks/>
        TC02,

        /// <remarks/>
        TC03,

        /// <remarks/>
        TC04,

        /// <remarks/>
        TC05,

        /// <remarks/>
        TC06,

        /// <remarks/>
        TC07,

        /// <remarks/>
        TC08,

        /// <remarks/>
        TC09,

        /// <remarks/>
        TC10,

        /// <remarks/>
        TC11,

        /// <remarks/>
        TC12,

        /// <remarks/>
        TC13,

        /// <remarks/>
        TC14,

        /// <remarks/>
        TC15,

        /// <remarks/>
        TC16,

        /// <remarks/>
        TC17,

        /// <remarks/>
        TC18,

        /// <remarks/>
        TC19,

        /// <remarks/>
        TC20,

        /// <remarks/>
        TC21,

        /// <remarks/>
        TC22,
    }
}
