/*
 * Lists the document type codes in the v1.2 invoice namespace. XML serialization reads and writes
 * them by member name.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// Codes jump from TD06 to TD16, but underlying values stay consecutive: TD06 is 5 and TD16 is
    /// 6. The number inside a name is therefore not its integer value.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2"), GeneratedCode("xsd", "4.8.3928.0")]
    public enum TipoDocumentoType
    {
        /// <remarks/>
        TD01,

        /// <remarks/>
        TD02,

        /// <remarks/>
        TD03,

        /// <remarks/>
        TD04,

        /// <remarks/>
        TD05,

        /// <remarks/>
        TD06,

        /// <remarks/>
        TD16,

        /// <remarks/>
        TD17,

        /// <remarks/>
        TD18,

        /// <remarks/>
        TD19,

        /// <remarks/>
        TD20,

        /// <remarks/>
        TD21,

        /// <remarks/>
        TD22,

        /// <remarks/>
        TD23,

        /// <remarks/>
        TD24,

        /// <remarks/>
        TD25,

        /// <remarks/>
        TD26,

        /// <remarks/>
        TD27,
    }
}
