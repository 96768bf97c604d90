/*
 * Event data for one received simplified invoice: local invoice id, SDI id, the simplified
 * FatturaPA document and its receipt time.
 */
using Welsavio.FatturaElettronica.FatturaPA.Semplificata;
using System;

namespace Welsavio.FatturaElettronica
{
    public class FatturaElettronicaSemplificataTypeEventArgs : EventArgs
    {
        public int IdFattura { get; set; }
        public long IdSDI { get; set; }
        public FatturaElettronicaType Fattura { get; set; }
        public DateTime DataRicezione { get; set; }
    }
}
