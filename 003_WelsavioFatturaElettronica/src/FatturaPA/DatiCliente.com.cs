/*
 * Flat, COM-creatable record of the buyer's registry and address fields. ClassInterfaceType.None
 * leaves only IDatiCliente visible to COM clients, and the ProgId lets them create it by name.
 * Unlike DatiFornitore it has no Email, Fax or Telefono.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    [ComVisible(true)]
    [Guid("EE5DA565-7A58-4266-8AF0-AE4ADD522C16")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.DatiCliente")]
    public class DatiCliente : IDatiCliente
    {
        public string CAP { get; set; }
        public string CodEORI { get; set; }
        public string CodiceFiscale { get; set; }
        public string CodNazione { get; set; }
        /// <summary>
        /// In AnagraficaType, Cognome, Denominazione and Nome are one choice list, Items, tagged by
        /// ItemsElementName.
        /// </summary>
        public string Cognome { get; set; }
        public string Comune { get; set; }
        public string Denominazione { get; set; }
        public string Indirizzo { get; set; }
        public string Nome { get; set; }
        public string NumeroCivico { get; set; }
        public string PartitaIVA { get; set; }
        public string Provincia { get; set; }
        public string Titolo { get; set; }
    }
}
