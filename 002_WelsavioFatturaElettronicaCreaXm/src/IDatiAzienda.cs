/*
 * Declares the COM dual interface for the issuing company's data: identity, address, tax and
 * registration numbers, capital, fiscal regime, contacts and contribution settings. TestataDoc
 * exposes one DatiAzienda. VerificaDatiDoc.Esito passes it to ControlloDatiAzienda before running
 * the invoice check.
 */
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronicaCreaXml
{
    // Interfaces in C# describe COM interfaces when
    // InterfaceTypeAttribute is set to InterfaceIsDual,
    // InterfaceIsIDispatch or InterfaceIsIUnknown.
    
    [ComVisible(true)]
    [Guid("a4832497-ced4-4586-9fee-22c1205abd7e")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDatiAzienda
    {
        string NSerie { get; set; }
        string RagioneSociale { get; set; }
        string RagioneSociale2 { get; set; }
        string Indirizzo { get; set; }
        string CAP { get; set; }
        string Località { get; set; }
        string Prov { get; set; }
        string PartitaIva { get; set; }
        string CodiceFiscale { get; set; }
        string ProvUfficioREA { get; set; }
        string REA { get; set; }
        double CapitaleSociale { get; set; }
        /// <summary>
        /// SocioUnico and StatoLiquidazione are bytes while PFisica is a bool, so the first two can
        /// carry values other than 0 and 1 across COM.
        /// </summary>
        byte SocioUnico { get; set; }
        byte StatoLiquidazione { get; set; }
        string RegimeFiscale { get; set; }
        bool PFisica { get; set; }
        string Cognome { get; set; }
        string Nome { get; set; }
        string CodEORI { get; set; }
        string CodArtContributoPrev { get; set; }
        double AliquotaContributoPrev { get; set; }
        string NumeroBolloVirtuale { get; set; }
        string NumeroTelefono { get; set; }
        string NumeroFax { get; set; }
        string Email { get; set; }
        string CausalePagamentoRitAcc { get; set; }
    }
}
