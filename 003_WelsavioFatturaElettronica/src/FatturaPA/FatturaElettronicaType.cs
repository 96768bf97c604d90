/*
 * Classes that XmlSerializer maps to and from an ordinary FatturaPA 1.2 invoice; FEUtility builds
 * its static serializer on FatturaElettronicaType and reads or writes whole documents through it,
 * binding the namespace to prefix p when writing. The XmlType namespace qualifies the root, while
 * Form=Unqualified leaves every child element without a namespace. Repeated elements are arrays
 * with no wrapper element, each XxxSpecified flag decides whether its optional value type is
 * written, and enum member names are the exact element text. The classes are partial, so further
 * members can join them elsewhere.
 */
namespace Welsavio.FatturaElettronica.FatturaPA
{
    using System;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Ordinary FatturaPA 1.2 invoice (root p:FatturaElettronica, children unqualified): the members that the library reads or that a round trip needs.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2"), XmlRoot("FatturaElettronica", Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2", IsNullable=false)]
    public partial class FatturaElettronicaType
    {
        /// <summary>
        /// A single header per document; like every reference member here, null leaves the element
        /// out when writing.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public FatturaElettronicaHeaderType FatturaElettronicaHeader { get; set; }
        /// <summary>
        /// Each FatturaElettronicaBody element becomes one array item in file order, so a batch
        /// file gives several bodies; the array is null when there are none, which is why
        /// DecodificaAllegati substitutes an empty array.
        /// </summary>
        [XmlElement("FatturaElettronicaBody", Form=XmlSchemaForm.Unqualified)] public FatturaElettronicaBodyType[] FatturaElettronicaBody { get; set; }
        /// <summary>
        /// The lowercase name is the attribute's name in the file. As a non-nullable enum with no
        /// Specified flag it is always written, and a missing attribute reads as FPA12, member 0.
        /// </summary>
        [XmlAttribute] public FormatoTrasmissioneType versione { get; set; }
        /// <summary>
        /// Optional attribute: null is not written.
        /// </summary>
        [XmlAttribute] public string SistemaEmittente { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class FatturaElettronicaHeaderType
    {
        /// <summary>
        /// XmlSerializer writes elements in the order the properties are declared, so reordering
        /// members in these classes changes the output order.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiTrasmissioneType DatiTrasmissione { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public CedentePrestatoreType CedentePrestatore { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public CessionarioCommittenteType CessionarioCommittente { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiTrasmissioneType
    {
        /// <summary>
        /// Transmitter's country code and identifier, through the IdFiscaleType that the seller and
        /// buyer also use.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IdFiscaleType IdTrasmittente { get; set; }
        /// <summary>
        /// Kept as text, so its characters, leading zeros included, survive a round trip unchanged.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string ProgressivoInvio { get; set; }
        /// <summary>
        /// Always written; absent in a file, it reads as FPA12 because that is the enum's first
        /// member.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public FormatoTrasmissioneType FormatoTrasmissione { get; set; }
        /// <summary>
        /// Null strings are left out, so a document can carry CodiceDestinatario, PECDestinatario,
        /// both or neither.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodiceDestinatario { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string PECDestinatario { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class IdFiscaleType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string IdPaese { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string IdCodice { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class CedentePrestatoreType
    {
        /// <summary>
        /// Seller block: registry data, registered office, optional contacts and
        /// RiferimentoAmministrazione, each left out when null.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiAnagraficiCedenteType DatiAnagrafici { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IndirizzoType Sede { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public ContattiType Contatti { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string RiferimentoAmministrazione { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiAnagraficiCedenteType
    {
        /// <summary>
        /// The seller's VAT id and tax code; the buyer's block has the same pair.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IdFiscaleType IdFiscaleIVA { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodiceFiscale { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public AnagraficaType Anagrafica { get; set; }
        /// <summary>
        /// Unlike DatiAnagraficiCessionarioType, the seller's registry also carries RegimeFiscale.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public RegimeFiscaleType RegimeFiscale { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class AnagraficaType
    {
        /// <summary>
        /// Cognome, Denominazione and Nome are one choice: Items[i] is written under the element
        /// named by ItemsElementName[i], and reading fills both arrays side by side. A company sets
        /// one item tagged Denominazione; a person sets two, tagged Cognome and Nome. Both arrays
        /// must have the same length.
        /// </summary>
        [XmlElement("Cognome", typeof(string), Form=XmlSchemaForm.Unqualified), XmlElement("Denominazione", typeof(string), Form=XmlSchemaForm.Unqualified), XmlElement("Nome", typeof(string), Form=XmlSchemaForm.Unqualified), XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        /// <summary>
        /// XmlIgnore keeps the tag array from being an element of its own; it only names the
        /// elements of Items, so its enum members must match those element names.
        /// </summary>
        [XmlElement("ItemsElementName"), XmlIgnore] public ItemsChoiceType3[] ItemsElementName { get; set; }
        /// <summary>
        /// Optional title and EORI code follow the name; null leaves them out.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Titolo { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodEORI { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class IndirizzoType
    {
        /// <summary>
        /// One address shape shared by the seller's and the buyer's Sede; every part is a string,
        /// left out when null.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Indirizzo { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string NumeroCivico { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CAP { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Comune { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Provincia { get; set; }
        /// <summary>
        /// The address's country, separate from IdPaese of the fiscal id.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Nazione { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class ContattiType
    {
        /// <summary>
        /// Contacts exist only on the seller; all three are optional strings.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Telefono { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Fax { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Email { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class CessionarioCommittenteType
    {
        /// <summary>
        /// Buyer block: registry data and address, no contacts.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiAnagraficiCessionarioType DatiAnagrafici { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IndirizzoType Sede { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiAnagraficiCessionarioType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public IdFiscaleType IdFiscaleIVA { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodiceFiscale { get; set; }
        /// <summary>
        /// Same AnagraficaType as the seller, so the same Items and ItemsElementName pairing
        /// applies.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public AnagraficaType Anagrafica { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class FatturaElettronicaBodyType
    {
        /// <summary>
        /// One invoice's content; DatiGenerali and DatiBeniServizi are single elements.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiGeneraliType DatiGenerali { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiBeniServiziType DatiBeniServizi { get; set; }
        /// <summary>
        /// Repeated payment blocks become an array, null when the body has none.
        /// </summary>
        [XmlElement("DatiPagamento", Form=XmlSchemaForm.Unqualified)] public DatiPagamentoType[] DatiPagamento { get; set; }
        /// <summary>
        /// Attachment blocks; DecodificaAllegati copies each into EstremiFattura.Allegati by
        /// NomeAttachment.
        /// </summary>
        [XmlElement("Allegati", Form=XmlSchemaForm.Unqualified)] public AllegatiType[] Allegati { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiGeneraliType
    {
        /// <summary>
        /// Only DatiGeneraliDocumento is mapped: other children of DatiGenerali in a file are
        /// skipped when reading and so are absent when the object is written again.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public DatiGeneraliDocumentoType DatiGeneraliDocumento { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiGeneraliDocumentoType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public TipoDocumentoType TipoDocumento { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Divisa { get; set; }
        /// <summary>
        /// DataType date writes only the day, as yyyy-MM-dd, and reads it back with a zero time of
        /// day.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime Data { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Numero { get; set; }
        /// <summary>
        /// Withholdings and pension-fund contributions repeat, so they are arrays kept in file
        /// order.
        /// </summary>
        [XmlElement("DatiRitenuta", Form=XmlSchemaForm.Unqualified)] public DatiRitenutaType[] DatiRitenuta { get; set; }
        [XmlElement("DatiCassaPrevidenziale", Form=XmlSchemaForm.Unqualified)] public DatiCassaPrevidenzialeType[] DatiCassaPrevidenziale { get; set; }
        /// <summary>
        /// Optional amount: written only when ImportoTotaleDocumentoSpecified is true, and reading
        /// sets that flag when the element is present. A total of 0 with the flag false is left
        /// out; with the flag true, 0 is written.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal ImportoTotaleDocumento { get; set; }
        [XmlIgnore] public bool ImportoTotaleDocumentoSpecified { get; set; }
        /// <summary>
        /// Same pattern: Arrotondamento appears only when ArrotondamentoSpecified is true.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Arrotondamento { get; set; }
        [XmlIgnore] public bool ArrotondamentoSpecified { get; set; }
        /// <summary>
        /// Each Causale element is one string of the array, in order.
        /// </summary>
        [XmlElement("Causale", Form=XmlSchemaForm.Unqualified)] public string[] Causale { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiRitenutaType
    {
        /// <summary>
        /// No Specified flags here, so all four are always written; a missing element reads as 0 or
        /// as the enum's first member.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public TipoRitenutaType TipoRitenuta { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal ImportoRitenuta { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal AliquotaRitenuta { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public CausalePagamentoType CausalePagamento { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiCassaPrevidenzialeType
    {
        /// <summary>
        /// TipoCassa, AlCassa, ImportoContributoCassa and AliquotaIVA are always written; a missing
        /// AlCassa reads as 0.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public TipoCassaType TipoCassa { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal AlCassa { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal ImportoContributoCassa { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal ImponibileCassa { get; set; }
        /// <summary>
        /// ImponibileCassa, Ritenuta and Natura are optional and follow their own Specified flags.
        /// </summary>
        [XmlIgnore] public bool ImponibileCassaSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal AliquotaIVA { get; set; }
        /// <summary>
        /// With SI as its only member, Ritenuta carries its information in RitenutaSpecified: true
        /// writes SI, false writes nothing.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public RitenutaType Ritenuta { get; set; }
        [XmlIgnore] public bool RitenutaSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public NaturaType Natura { get; set; }
        [XmlIgnore] public bool NaturaSpecified { get; set; }
        /// <summary>
        /// Optional text, left out when null.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string RiferimentoAmministrazione { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiBeniServiziType
    {
        /// <summary>
        /// Lines and VAT summaries repeat; each element is one array item.
        /// </summary>
        [XmlElement("DettaglioLinee", Form=XmlSchemaForm.Unqualified)] public DettaglioLineeType[] DettaglioLinee { get; set; }
        [XmlElement("DatiRiepilogo", Form=XmlSchemaForm.Unqualified)] public DatiRiepilogoType[] DatiRiepilogo { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DettaglioLineeType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="integer")] public string NumeroLinea { get; set; }
        /// <summary>
        /// Written only when TipoCessionePrestazioneSpecified is true, otherwise the element is
        /// left out.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public TipoCessionePrestazioneType TipoCessionePrestazione { get; set; }
        [XmlIgnore] public bool TipoCessionePrestazioneSpecified { get; set; }
        /// <summary>
        /// Any number of article codes per line, each with the same two fields as
        /// DatiCodiceArticolo.
        /// </summary>
        [XmlElement("CodiceArticolo", Form=XmlSchemaForm.Unqualified)] public CodiceArticoloType[] CodiceArticolo { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Descrizione { get; set; }
        /// <summary>
        /// Quantita needs QuantitaSpecified to be written, while UnitaMisura is simply omitted when
        /// null.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Quantita { get; set; }
        [XmlIgnore] public bool QuantitaSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string UnitaMisura { get; set; }
        /// <summary>
        /// Optional period of the line: each date is written, day only, just when its Specified
        /// flag is true.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime DataInizioPeriodo { get; set; }
        [XmlIgnore] public bool DataInizioPeriodoSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime DataFinePeriodo { get; set; }
        [XmlIgnore] public bool DataFinePeriodoSpecified { get; set; }
        /// <summary>
        /// PrezzoUnitario, PrezzoTotale and AliquotaIVA have no flag, so they are always written, 0
        /// included.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal PrezzoUnitario { get; set; }
        /// <summary>
        /// Discounts and surcharges of the line, applied in array order as they appear in the file.
        /// </summary>
        [XmlElement("ScontoMaggiorazione", Form=XmlSchemaForm.Unqualified)] public ScontoMaggiorazioneType[] ScontoMaggiorazione { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal PrezzoTotale { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal AliquotaIVA { get; set; }
        /// <summary>
        /// Ritenuta and Natura are optional here too, with the same flag pattern as in
        /// DatiCassaPrevidenzialeType.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public RitenutaType Ritenuta { get; set; }
        [XmlIgnore] public bool RitenutaSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public NaturaType Natura { get; set; }
        [XmlIgnore] public bool NaturaSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string RiferimentoAmministrazione { get; set; }
        /// <summary>
        /// Free management data of the line, repeated as needed.
        /// </summary>
        [XmlElement("AltriDatiGestionali", Form=XmlSchemaForm.Unqualified)] public AltriDatiGestionaliType[] AltriDatiGestionali { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class CodiceArticoloType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodiceTipo { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodiceValore { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class ScontoMaggiorazioneType
    {
        /// <summary>
        /// Tipo is always written; Percentuale and Importo follow their own flags, so a block can
        /// carry either, both or neither.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public TipoScontoMaggiorazioneType Tipo { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Percentuale { get; set; }
        [XmlIgnore] public bool PercentualeSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Importo { get; set; }
        [XmlIgnore] public bool ImportoSpecified { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class AltriDatiGestionaliType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string TipoDato { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string RiferimentoTesto { get; set; }
        /// <summary>
        /// RiferimentoTesto is omitted when null; the number and the date need their flags.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal RiferimentoNumero { get; set; }
        [XmlIgnore] public bool RiferimentoNumeroSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime RiferimentoData { get; set; }
        [XmlIgnore] public bool RiferimentoDataSpecified { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiRiepilogoType
    {
        /// <summary>
        /// VAT summary: AliquotaIVA, ImponibileImporto and Imposta are always written; Natura,
        /// SpeseAccessorie, Arrotondamento and EsigibilitaIVA only with their flags.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal AliquotaIVA { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public NaturaType Natura { get; set; }
        [XmlIgnore] public bool NaturaSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal SpeseAccessorie { get; set; }
        [XmlIgnore] public bool SpeseAccessorieSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Arrotondamento { get; set; }
        [XmlIgnore] public bool ArrotondamentoSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal ImponibileImporto { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal Imposta { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public EsigibilitaIVAType EsigibilitaIVA { get; set; }
        [XmlIgnore] public bool EsigibilitaIVASpecified { get; set; }
        /// <summary>
        /// Optional legal reference text, left out when null.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string RiferimentoNormativo { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DatiPagamentoType
    {
        /// <summary>
        /// Always written; missing in a file, it reads as TP01, the enum's first member.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public CondizioniPagamentoType CondizioniPagamento { get; set; }
        /// <summary>
        /// Payment details, repeated one per element.
        /// </summary>
        [XmlElement("DettaglioPagamento", Form=XmlSchemaForm.Unqualified)] public DettaglioPagamentoType[] DettaglioPagamento { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class DettaglioPagamentoType
    {
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string Beneficiario { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public ModalitaPagamentoType ModalitaPagamento { get; set; }
        /// <summary>
        /// Payment dates are written, day only, when their Specified flags are true.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime DataRiferimentoTerminiPagamento { get; set; }
        [XmlIgnore] public bool DataRiferimentoTerminiPagamentoSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="integer")] public string GiorniTerminiPagamento { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime DataScadenzaPagamento { get; set; }
        [XmlIgnore] public bool DataScadenzaPagamentoSpecified { get; set; }
        /// <summary>
        /// The only decimal in this block without a flag, so it is always written, 0 included.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal ImportoPagamento { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodUfficioPostale { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CognomeQuietanzante { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string NomeQuietanzante { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CFQuietanzante { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string TitoloQuietanzante { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string IstitutoFinanziario { get; set; }
        /// <summary>
        /// Bank coordinates are strings, each left out when null.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string IBAN { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string ABI { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CAB { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string BIC { get; set; }
        /// <summary>
        /// Early-payment discount and late-payment penalty, with their dates, are optional and
        /// follow their flags.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal ScontoPagamentoAnticipato { get; set; }
        [XmlIgnore] public bool ScontoPagamentoAnticipatoSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime DataLimitePagamentoAnticipato { get; set; }
        [XmlIgnore] public bool DataLimitePagamentoAnticipatoSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public decimal PenalitaPagamentiRitardati { get; set; }
        [XmlIgnore] public bool PenalitaPagamentiRitardatiSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="date")] public DateTime DataDecorrenzaPenale { get; set; }
        [XmlIgnore] public bool DataDecorrenzaPenaleSpecified { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string CodicePagamento { get; set; }
    }

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public partial class AllegatiType
    {
        /// <summary>
        /// Name, compression, format and description are strings, left out when null.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string NomeAttachment { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string AlgoritmoCompressione { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string FormatoAttachment { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)] public string DescrizioneAttachment { get; set; }
        /// <summary>
        /// base64Binary: the element's Base64 text is decoded to bytes on reading and encoded on
        /// writing; a repeated NomeAttachment overwrites the earlier entry in DecodificaAllegati's
        /// dictionary.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified, DataType="base64Binary")] public byte[] Attachment { get; set; }
    }

    /// <summary>
    /// Member names are the attribute and element text; renaming one changes what is written, and a
    /// text not listed makes Deserialize throw.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum FormatoTrasmissioneType
    {
        FPA12,
        FPR12,
    }

    /// <summary>
    /// Codes read and written by member name; a code missing from this list makes the whole invoice
    /// fail to deserialize.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum CausalePagamentoType
    {
        A,
        B,
        C,
        D,
        E,
        G,
        H,
        I,
        L,
        L1,
        M,
        M1,
        M2,
        N,
        O,
        O1,
        P,
        Q,
        R,
        S,
        T,
        U,
        V,
        V1,
        W,
        X,
        Y,
        Z,
        ZO,
    }

    /// <summary>
    /// A missing Ritenuta element leaves the property at SI, so only the Specified flag tells
    /// whether it was present.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum RitenutaType
    {
        SI,
    }

    /// <summary>
    /// An unset TipoCessionePrestazione holds SC, member 0, which is written only if its Specified
    /// flag is true.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoCessionePrestazioneType
    {
        SC,
        PR,
        AB,
        AC,
    }

    /// <summary>
    /// SC and MG are the two Tipo texts of ScontoMaggiorazioneType; an unset Tipo writes SC.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum TipoScontoMaggiorazioneType
    {
        SC,
        MG,
    }

    /// <summary>
    /// EsigibilitaIVA texts, written only when EsigibilitaIVASpecified is true.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum EsigibilitaIVAType
    {
        D,
        I,
        S,
    }

    /// <summary>
    /// TP01 is member 0, so it is what an unset CondizioniPagamento writes.
    /// </summary>
    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2")]
    public enum CondizioniPagamentoType
    {
        TP01,
        TP02,
        TP03,
    }
}
