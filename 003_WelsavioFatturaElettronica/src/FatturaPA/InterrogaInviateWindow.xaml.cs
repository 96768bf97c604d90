/*
 * Code-behind for a window that lists sent invoices and previews them. As in the single-invoice
 * preview, the view model comes from the "viewModel" resource, receives the credentials, and any
 * non-empty HtmlAnteprima is rendered in the embedded browser. Several handlers answer requests by
 * writing the user's answer back into the event arguments: a download folder, an Excel file path,
 * and a yes/no confirmation. The view model then reads these after the handler returns. Other
 * handlers show outcome messages, print the preview, clear the SDI state filter, or open a modal
 * notifications window for one invoice.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Welsavio.FatturaElettronica.Database;
using System.Windows.Interop;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    public partial class InterrogaInviateWindow
    {
        /// <summary>
        /// Resolved through FindResource on every access, which throws if the resource is missing,
        /// so it is usable only after InitializeComponent.
        /// </summary>
        public InterrogaInviateWindowModel VM { get { return (InterrogaInviateWindowModel)FindResource("viewModel"); } }

        public InterrogaInviateWindow(CredenzialiServizio credenziali)
        {
            InitializeComponent();
            // Needs InitializeComponent first for both the resource and AnteprimaBrowser; null or
            // empty HTML leaves the current page displayed.
            VM.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(VM.HtmlAnteprima) && !string.IsNullOrEmpty(VM.HtmlAnteprima)) AnteprimaBrowser.NavigateToString(VM.HtmlAnteprima); };

            VM.Credenziali = credenziali;
        }

        private void InterrogaRicevuteWindowModel_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(this, e.ExceptionObject.ToString(), "Si è verificato un errore", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void InterrogaRicevuteWindowModel_TipoServizioNonGestito(object sender, EventArgs e)
        {
            MessageBox.Show(this, "Questo tipo di servizio non è al momento gestito.", "Attenzione!", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void InterrogaRicevuteWindowModel_ConfermaAggiornamento(object sender, ConfirmationEventArgs e)
        {
            // Result becomes true only for Yes; closing the box or answering No both give false.
            e.Result = MessageBox.Show(this, "Salvare le modifiche apportate agli stati?", "Salvare stati?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private void StampaAnteprimaBtn_Click(object sender, RoutedEventArgs e)
        {
            // The COM document is reached through dynamic; true in execCommand shows the print
            // dialog.
            dynamic document = AnteprimaBrowser.Document;
            document.execCommand("Print", true, null);
        }

        private void InterrogaRicevuteWindowModel_StatoRespintaNonValido(object sender, EventArgs e)
        {
            MessageBox.Show(this, "Non è possibile salvare le modifiche agli stati in quanto almeno una fattura è in stato \"Respinta\".", "Attenzione!", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void InterrogaRicevuteWindowModel_RichiestaCartellaDownload(object sender, RequestStringEventArgs e)
        {
            // On cancel nothing is written, so RequestedString keeps its prior value; the using
            // block disposes the WinForms dialog either way.
            using (var folderbrowserdialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderbrowserdialog.Description = "Cartella in cui scaricare i file";
                if (folderbrowserdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    e.RequestedString = folderbrowserdialog.SelectedPath;
                    return;
                }
            }
        }

        private void InterrogaRicevuteWindowModel_DownloadCompleted(object sender, RequestStringEventArgs e)
        {
            // The same argument type used for requests here carries the saved file name back for
            // the message.
            MessageBox.Show(this, "File " + e.RequestedString + " salvato correttamente.", "File scaricato", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void InterrogaInviateWindowModel_VedereStatoFattura(object sender, IdFatturaEventArgs e)
        {
            // The notifications window gets the same credentials and the id from the event;
            // ShowDialog blocks this window until it closes.
            var notificheWindow = new InterrogaNotificheWindow(VM.Credenziali, e.IdFattura);
            notificheWindow.ShowDialog();
        }

        private void StatoCbx_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete or Backspace resets the SDI state filter to no value; marking the key handled
            // keeps the combo box from acting on it too.
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                e.Handled = true;
                VM.Filtri.StatoSDI = null;
            }
        }

        private void InterrogaInviateWindowModel_FileExcelEsportato(object sender, EventArgs e)
        {
            MessageBox.Show(this, "L'elenco è stato salvato in formato Excel, come richiesto.", "Esportazione completata", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void InterrogaInviateWindowModel_RichiestaFileExcel(object sender, RequestStringEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = "Salva elenco in formato Excel";
            dialog.Filter = "File di Excel|*.xlsx";
            // ShowDialog returns bool?, so comparing to true treats both cancel (false) and null
            // as no file; only then is the path passed back.
            if (dialog.ShowDialog(this) == true)
                e.RequestedString = dialog.FileName;
        }
    }
}
