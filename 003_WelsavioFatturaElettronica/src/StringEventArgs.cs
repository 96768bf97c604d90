using System;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// EventArgs per invio stringa a una pagina
    /// </summary>
    public class StringEventArgs : EventArgs
    {
        /// <summary>
        /// Text handed to the receiving page; null is passed through unchanged.
        /// </summary>
        public string StringArgument { get; set; }
    }
}
