/*
 * Fetches, once and in its constructor, the state of one invoice from the WebTec service and binds
 * the result as DataContext; any other service type, or a failed call, leaves the window empty and
 * shows a message instead.
 */
using System;
using System.Windows;
using Welsavio.FatturaElettronica.WebTec;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// Lists the SDI notifications of one invoice, with its state, as the WebTec service gives
    /// them.
    /// </summary>
    public partial class InterrogaNotificheWindow : Window
    {
        public InterrogaNotificheWindow(CredenzialiServizio credenziali, int idFattura)
        {
            InitializeComponent();
            Title = "Notifiche fattura " + idFattura;
            // Only WebTec is handled here, and the early return leaves DataContext unset, so every
            // binding stays blank.
            if (credenziali.TipoServizio != TipoServizio.WebTec)
            {
                MessageBox.Show(this, "Questo tipo di servizio non è al momento gestito.", "Attenzione!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try
            {
                var servizio = new WebTecServiceProxy(credenziali.WebTecHostUrl, credenziali.WebTecRoot, credenziali.WebTecDbName);
                DataContext = servizio.OttieniStatoFattura(credenziali.Utente, credenziali.Password, idFattura);
            }
            catch (Exception ex)
            {
                // The error is shown, not rethrown, so the constructor still completes.
                MessageBox.Show(this, ex.Message, "Si è verificato un errore", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
