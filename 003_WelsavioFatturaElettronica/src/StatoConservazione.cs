/*
 * COM-visible storage states numbered 0 to 6 without gaps. DaVerificare, at 0, is the default
 * value of the type.
 */
namespace Welsavio.FatturaElettronica
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum StatoConservazione
    {
        ChiusaInConservazione = 5,
        DaNonConservare = 1,
        Bloccata = 3,
        DaVerificare = 0,
        ErroreLetturaStato = 6,
        InviataInConservazione = 4,
        ProntaPerConservazione = 2
    }
}
