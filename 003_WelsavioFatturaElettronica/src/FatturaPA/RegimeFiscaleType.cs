/*
 * Lists the fiscal regime codes in the v1.2 invoice namespace. XML serialization reads and writes
 * them by member name.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// There is no RF03, and RF19 is declared before RF18. Underlying values follow declaration
    /// order, so RF04 is 2, RF19 is 16 and RF18 is 17. The name, not the number, carries the code.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2"), GeneratedCode("xsd", "4.8.3928.0")]
    public enum RegimeFiscaleType
    {
        /// <remarks/>
        RF01,

        /// <remarks/>
        RF02,

        /// <remarks/>
        RF04,

        /// <remarks/>
        RF05,

        /// <remarks/>
        RF06,

        /// <remarks/>
        RF07,

        /// <remarks/>
        RF08,

        /// <remarks/>
        RF09,

        /// <remarks/>
        RF10,

        /// <remarks/>
        RF11,

        /// <remarks/>
        RF12,

        /// <remarks/>
        RF13,

        /// <remarks/>
        RF14,

        /// <remarks/>
        RF15,

        /// <remarks/>
        RF16,

        /// <remarks/>
        RF17,

        /// <remarks/>
        RF19,

        /// <remarks/>
        RF18,
    }
}
