using System;
using Newtonsoft.Json;
using Welsavio.FatturaElettronica.Properties;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// View model of InterrogaInviateWindow: the sent invoices and their SDI state.
    /// </summary>
    public class InterrogaInviateWindowModel : AnteprimaWindowModelBase
    {
        public FiltriFattureAttive Filtri { get; } = JsonConvert.DeserializeObject<FiltriFattureAttive>(Settings.Default.FiltriInterrogaAttive ?? "") ?? new FiltriFattureAttive();

        public Array Stati => Enum.GetValues(typeof(Stato));

        /// <summary>
        /// Asks the window to show the SDI state and notifications of an invoice.
        /// </summary>
        public event EventHandler<IdFatturaEventArgs> VedereStatoFattura;
    }
}
