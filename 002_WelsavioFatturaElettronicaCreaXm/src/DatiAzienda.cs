/*
 * Holds the issuing side's data for a document. TestataDoc.ControlloDatiAzienda checks it before
 * export and uses PFisica to choose between company fields and person fields. ControlloDatiFattura
 * reads CausalePagamentoRitAcc when RitAcconto is set.
 */
using Welsavio.FatturaElettronicaCreaXml;
using System;
using System.Runtime.InteropServices;
using Welsavio.Utility;

namespace Welsavio.FatturaElettronicaCreaXml
{
    [Guid("224af148-e285-4b07-b5d0-cacf55d4de57")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Welsavio.FatturaElettronicaCreaXml.DatiAzienda")]
    [ComVisible(true)]

    public class DatiAzienda : IDatiAzienda
    {
        public string NSerie { get; set; }
        public string RagioneSociale { get; set; }
        public string RagioneSociale2 { get; set; }
        public string Indirizzo { get; set; }
        public string CAP { get; set; }
        public string Località { get; set; }
        public string Prov { get; set; }
        public string PartitaIva { get; set; }
        public string CodiceFiscale { get; set; }
        /// <summary>
        /// ProvUfficioREA, REA, SocioUnico and StatoLiquidazione are validated as one group. Either
        /// both codes are filled and neither byte is 2, or both codes are empty and both bytes
        /// equal 2.
        /// </summary>
        public string ProvUfficioREA { get; set; }
        public string REA { get; set; }
        public double CapitaleSociale { get; set; }
        public byte SocioUnico { get; set; }
        public byte StatoLiquidazione { get; set; }
        public string RegimeFiscale { get; set; }
        /// <summary>
        /// When true, ControlloDatiAzienda requires Cognome, Nome and CodiceFiscale instead of
        /// RagioneSociale, PartitaIva and the register group.
        /// </summary>
        public bool PFisica { get; set; }
        public string Cognome { get; set; }
        public string Nome { get; set; }
        public string CodEORI { get; set; }
        public string CodArtContributoPrev { get; set; }
        public double AliquotaContributoPrev { get; set; }
        public string NumeroBolloVirtuale { get; set; }
        public string NumeroTelefono { get; set; }
        public string NumeroFax { get; set; }
        public string Email { get; set; }
        public string CausalePagamentoRitAcc { get; set; }
    }
}
