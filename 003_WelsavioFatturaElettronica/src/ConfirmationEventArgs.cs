/*
 * Confirmation event data; Result stays true unless a handler clears it.
 */
namespace Welsavio.FatturaElettronica {
    using System;

    public class ConfirmationEventArgs : EventArgs {
        public bool IsDestructive { get; set; }
        public bool Result { get; set; } = true;
    }
}
