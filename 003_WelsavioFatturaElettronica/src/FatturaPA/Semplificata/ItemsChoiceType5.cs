/*
 * Tells XmlSerializer which element, Cognome, Denominazione or Nome, each AltriDatiIdentificativi
 * Items value is; IncludeInSchema=false keeps the enum out of generated schemas.
 */
namespace Welsavio.FatturaElettronica.FatturaPA.Semplificata
{
    using System;
    using System.Xml.Serialization;

    [Serializable, XmlType(Namespace="http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.0", IncludeInSchema=false)]
    public enum ItemsChoiceType5
    {
        [XmlEnum(":Cognome")]
        Cognome,
        [XmlEnum(":Denominazione")]
        Denominazione,
        [XmlEnum(":Nome")]
        Nome,
    }
}
