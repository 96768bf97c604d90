using System;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// EventArgs per richiesta stringa da una pagina
    /// </summary>
    public class RequestStringEventArgs : EventArgs
    {
        /// <summary>
        /// Set by the handler so the page that raised the event can read the answer back after the
        /// call.
        /// </summary>
        public string RequestedString { get; set; }
    }
}
