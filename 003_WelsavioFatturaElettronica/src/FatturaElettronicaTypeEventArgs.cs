/*
 * Event data for one received ordinary invoice: local invoice id, SDI id, the FatturaPA document
 * and its receipt time.
 */
using Welsavio.FatturaElettronica.FatturaPA;
using System;

namespace Welsavio.FatturaElettronica
{
    public class FatturaElettronicaTypeEventArgs : EventArgs
    {
        public int IdFattura { get; set; }
        public long IdSDI { get; set; }
        public FatturaElettronicaType Fattura { get; set; }
        public DateTime DataRicezione { get; set; }
    }
}
