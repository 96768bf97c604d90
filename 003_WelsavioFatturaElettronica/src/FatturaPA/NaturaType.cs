/*
 * Lists the nature codes in the v1.2 invoice namespace for XML serialization. Dotted codes cannot
 * be C# identifiers, so the members drop the dot and XmlEnum restores it in the XML text.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// N21 is written and read as "N2.1", so an XML value of "N21" matches no member. Underlying
    /// values follow declaration order, so N2 is 1, N21 is 2 and N3 is 4. Inserting a member shifts
    /// every value after it.
    /// </summary>
    [Serializable, GeneratedCode("xsd", "4.8.3928.0"), XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum NaturaType
    {
        /// <remarks/>
        N1,

        /// <remarks/>
        N2,

        /// <remarks/>
        [XmlEnum("N2.1")]
        N21,

        /// <remarks/>
        [XmlEnum("N2.2")]
        N22,

        /// <remarks/>
        N3,

        /// <remarks/>
        [XmlEnum("N3.1")]
        N31,

        /// <remarks/>
        [XmlEnum("N3.2")]
        N32,

        /// <remarks/>
        [XmlEnum("N3.3")]
        N33,

        /// <remarks/>
        [XmlEnum("N3.4")]
        N34,

        /// <remarks/>
        [XmlEnum("N3.5")]
        N35,

        /// <remarks/>
        [XmlEnum("N3.6")]
        N36,

        /// <remarks/>
        N4,

        /// <remarks/>
        N5,

        /// <remarks/>
        N6,

        /// <remarks/>
        [XmlEnum("N6.1")]
        N61,

        /// <remarks/>
        [XmlEnum("N6.2")]
        N62,

        /// <remarks/>
        [XmlEnum("N6.3")]
        N63,

        /// <remarks/>
        [XmlEnum("N6.4")]
        N64,

        /// <remarks/>
        [XmlEnum("N6.5")]
        N65,

        /// <remarks/>
        [XmlEnum("N6.6")]
        N66,

        /// <remarks/>
        [XmlEnum("N6.7")]
        N67,

        /// <remarks/>
        [XmlEnum("N6.8")]
        N68,

        /// <remarks/>
        [XmlEnum("N6.9")]
        N69,

        /// <remarks/>
        N7,
    }
}
