/*
 * Flat, COM-creatable record of the supplier's registry, address and contact fields, which
 * FatturaElettronicaType spreads over DatiAnagraficiCedenteType, AnagraficaType, IndirizzoType and
 * ContattiType. COM clients see only IDatiFornitore.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true)]
    [Guid("E1E6B3D9-61DD-4511-B5DA-A50F583F3890")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.DatiFornitore")]
    public class DatiFornitore : IDatiFornitore
    {
        public string CAP { get; set; }
        public string CodEORI { get; set; }
        public string CodiceFiscale { get; set; }
        public string CodNazione { get; set; }
        public string Cognome { get; set; }
        public string Comune { get; set; }
        public string Denominazione { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        public string Indirizzo { get; set; }
        public string Nome { get; set; }
        public string NumeroCivico { get; set; }
        /// <summary>
        /// One string, where the XML's IdFiscaleType holds a VAT id as IdPaese and IdCodice.
        /// </summary>
        public string PartitaIVA { get; set; }
        public string Provincia { get; set; }
        public string Telefono { get; set; }
        public string Titolo { get; set; }
    }
}
