/*
 * COM-visible notification kinds numbered 0 to 9 without gaps but listed out of order. Virtuale,
 * at 0, is the type's default.
 */
namespace Welsavio.FatturaElettronica
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum StatoNotifica
    {
        Virtuale = 0,
        RicevutaConsegna = 1,
        Scarto = 2,
        MancataConsegna = 3,
        DecorrenzaTermini = 8,
        EsitoCedentePrestatore = 4,
        EsitoCessionarioCommittente = 6,
        Metadati = 5,
        ScartoEsitoCessionario = 7,
        TrasmissioneSenzaRecapito = 9
    }
}
