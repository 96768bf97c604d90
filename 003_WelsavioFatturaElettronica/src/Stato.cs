/*
 * COM-visible status values with explicit numbers from 0 to 12, each used once. The members are
 * listed out of numeric order, so only the assigned number identifies each status.
 */
namespace Welsavio.FatturaElettronica
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum Stato
    {
        ConsegnataADestinatario = 4,
        DaInviare = 0,
        DecorsiTerminiGestione = 9,
        InElaborazione = 10,
        InviataASDI = 1,
        MancataConsegna = 5,
        AccettataDaDestinatario = 7,
        Duplicata = 11,
        ErroreProtocolloEsterno = 12,
        ErroreInvioPEC = 2,
        RecapitoImpossibile = 6,
        RifiutataDaDestinatario = 8,
        Scartata = 3
    }
}
