using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// Outcome of an invoice search: the rows returned and how many matched.
    /// </summary>
    [ComVisible(true)]
    [Guid("4A7C2E19-8B3D-4F60-A5E2-91C0D7B36F28")]
    public class RisultatoRicerca
    {
        public int NumeroRisultati { get; set; }
        public int TotaleRisultati { get; set; }
        public EstremiFattura[] ElencoRisultati { get; set; }
    }
}
