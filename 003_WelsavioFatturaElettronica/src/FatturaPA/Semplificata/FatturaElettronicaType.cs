/*
 * Maps the simplified invoice XML to classes that XmlSerializer reads and writes. The root takes
 * the schema namespace, while each child element is written unqualified, as Form=Unqualified says
 * on every member. The name choice (Cognome, Denominazione or Nome) is kept in two parallel
 * arrays: Items holds the values and ItemsElementName records which element each value came from.
 * Enums carry the schema codes, and XmlEnum maps the dotted Natura codes, which are not valid C#
 * names.
 */
namespace Welsavio.FatturaElettronica.FatturaPA.Semplificata
{
    using System;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Simplified FatturaPA 1.0 invoice (root FatturaElettronicaSemplificata, children unqualified): the members that the library reads or that a round trip needs.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0"), XmlRoot("FatturaElettronicaSemplificata", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0", IsNullable=false)]
    public partial class FatturaElettronicaType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public FatturaElettronicaHeaderType FatturaElettronicaHeader { get; set; }
        /// <summary>
        /// XmlElement on the array writes each body as a sibling FatturaElettronicaBody element
        /// with no wrapper, one array item per element, in order.
        /// </summary>
        [XmlElement("FatturaElettronicaBody", Form=XmlSchemaForm.Unqualified)] public FatturaElettronicaBodyType[] FatturaElettronicaBody { get; set; }
        /// <summary>
        /// versione is written as an attribute of the root element and shares the enum used by
        /// FormatoTrasmissione, so its text must match one of that enum's serialized values.
        /// </summary>
        [XmlAttribute] public FormatoTrasmissioneType versione { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class FatturaElettronicaHeaderType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiTrasmissioneType DatiTrasmissione { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public CedentePrestatoreType CedentePrestatore { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public CessionarioCommittenteType CessionarioCommittente { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class DatiTrasmissioneType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IdFiscaleType IdTrasmittente { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string ProgressivoInvio { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public FormatoTrasmissioneType FormatoTrasmissione { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodiceDestinatario { get; set; }
        /// <summary>
        /// When null, this element is left out of the XML, because XmlSerializer skips null
        /// reference-type elements; the same holds for CodiceDestinatario.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string PECDestinatario { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class IdFiscaleType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string IdPaese { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string IdCodice { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class CedentePrestatoreType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IdFiscaleType IdFiscaleIVA { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodiceFiscale { get; set; }
        /// <summary>
        /// On reading, each Cognome, Denominazione or Nome element adds its text to Items and its
        /// name to ItemsElementName at the same index. On writing, both arrays must have the same
        /// length and matching order, or serialization fails.
        /// </summary>
        [XmlElement("Cognome", typeof(string), Form=XmlSchemaForm.Unqualified), XmlElement("Denominazione", typeof(string), Form=XmlSchemaForm.Unqualified), XmlElement("Nome", typeof(string), Form=XmlSchemaForm.Unqualified), XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        /// <summary>
        /// XmlIgnore keeps this array out of the XML; it only tells which element each Items entry
        /// is. Here the enum is ItemsChoiceType3, while AltriDatiIdentificativi uses
        /// ItemsChoiceType5.
        /// </summary>
        [XmlElement("ItemsElementName"), XmlIgnore] public ItemsChoiceType3[] ItemsElementName { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IndirizzoType Sede { get; set; }
        /// <summary>
        /// RegimeFiscale is an enum with no Specified flag, so it is always written, with the
        /// enum's default value when never set.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public RegimeFiscaleType RegimeFiscale { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class IndirizzoType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Indirizzo { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string NumeroCivico { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CAP { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Comune { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Provincia { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Nazione { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class CessionarioCommittenteType
    {
        /// <summary>
        /// IdentificativiFiscali and AltriDatiIdentificativi together make up the buyer: its fiscal
        /// ids here, and its name and address below.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IdentificativiFiscaliType IdentificativiFiscali { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public AltriDatiIdentificativiType AltriDatiIdentificativi { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class IdentificativiFiscaliType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IdFiscaleType IdFiscaleIVA { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodiceFiscale { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class AltriDatiIdentificativiType
    {
        [XmlElement("Cognome", typeof(string), Form=XmlSchemaForm.Unqualified), XmlElement("Denominazione", typeof(string), Form=XmlSchemaForm.Unqualified), XmlElement("Nome", typeof(string), Form=XmlSchemaForm.Unqualified), XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        /// <summary>
        /// Same pairing as in CedentePrestatoreType, but with ItemsChoiceType5 as the element enum.
        /// </summary>
        [XmlElement("ItemsElementName"), XmlIgnore] public ItemsChoiceType5[] ItemsElementName { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IndirizzoType Sede { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class FatturaElettronicaBodyType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiGeneraliType DatiGenerali { get; set; }
        /// <summary>
        /// Each DatiBeniServizi element becomes one array item with no wrapper; a null array writes
        /// no lines at all.
        /// </summary>
        [XmlElement("DatiBeniServizi", Form=XmlSchemaForm.Unqualified)] public DatiBeniServiziType[] DatiBeniServizi { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class DatiGeneraliType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiGeneraliDocumentoType DatiGeneraliDocumento { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class DatiGeneraliDocumentoType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public TipoDocumentoType TipoDocumento { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Divisa { get; set; }
        /// <summary>
        /// DataType "date" writes only the yyyy-MM-dd part and reads into a DateTime at midnight,
        /// so any time part set in code is lost on writing.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime Data { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Numero { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class DatiBeniServiziType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Descrizione { get; set; }
        /// <summary>
        /// Amounts are decimal, which keeps the digits and scale of the XML text: 122.00 reads and
        /// writes back as 122.00, with no binary rounding.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Importo { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiIVAType DatiIVA { get; set; }
        /// <summary>
        /// Natura is written only when NaturaSpecified is true. On reading, XmlSerializer sets the
        /// flag when the element is present.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public NaturaType Natura { get; set; }
        /// <summary>
        /// If this flag were true with Natura never set, the element would be written as N1, the
        /// enum's first member.
        /// </summary>
        [XmlIgnore] public bool NaturaSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string RiferimentoNormativo { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public partial class DatiIVAType
    {
        /// <summary>
        /// Imposta and Aliquota have no Specified flag, so both are always written, as 0 when never
        /// set.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Imposta { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Aliquota { get; set; }
    }

    /// <summary>
    /// Only these three codes are mapped, so any other TipoDocumento text in the XML makes
    /// deserialization throw.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public enum TipoDocumentoType
    {
        TD07,
        TD08,
        TD09,
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0")]
    public enum NaturaType
    {
        N1,
        N2,
        /// <summary>
        /// XmlEnum maps the dotted codes both ways: N2.1 in the XML reads as N21, and N21 writes
        /// back as N2.1. Undotted members such as N1 use their own names.
        /// </summary>
        [XmlEnum("N2.1")]
        N21,
        [XmlEnum("N2.2")]
        N22,
        N3,
        [XmlEnum("N3.1")]
        N31,
        [XmlEnum("N3.2")]
        N32,
        [XmlEnum("N3.3")]
        N33,
        [XmlEnum("N3.4")]
        N34,
        [XmlEnum("N3.5")]
        N35,
        [XmlEnum("N3.6")]
        N36,
        N4,
        N5,
    }
}
