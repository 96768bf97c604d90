using System;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// EventArgs contenete l'id di una fattura
    /// </summary>
    public class IdFatturaEventArgs : EventArgs
    {
        /// <summary>
        /// Identifier of the invoice the event refers to; the event carries nothing beyond this
        /// value.
        /// </summary>
        public int IdFattura { get; set; }
    }
}
