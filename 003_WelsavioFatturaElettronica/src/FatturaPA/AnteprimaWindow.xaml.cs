/*
 * Code-behind for a window that previews one invoice. The constructor takes the view model from
 * the "viewModel" resource, gives it the credentials and keeps the invoice id. It also renders
 * every non-empty HtmlAnteprima value in the embedded browser. The constructor runs before Loaded,
 * so the id and credentials are set when Loaded looks up the invoice and runs the preview command.
 * The other handlers show message boxes, supply a chosen folder through event arguments, bring the
 * window forward, clear the state filter or print the browser content.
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
    public partial class AnteprimaWindow
    {
        /// <summary>
        /// FindResource runs on every access and throws if no "viewModel" resource exists, so this
        /// works only after InitializeComponent has loaded the resources.
        /// </summary>
        public AnteprimaWindowModel VM { get { return (AnteprimaWindowModel)FindResource("viewModel"); } }

        /// <summary>
        /// Kept only until AnteprimaWnd_Loaded uses it to look up the invoice; 0 until the
        /// constructor sets it.
        /// </summary>
        private int p_idFattura = 0;

        public AnteprimaWindow(CredenzialiServizio credenziali, int idFattura)
        {
            InitializeComponent();
            // Placed after InitializeComponent because both the view model resource and
            // AnteprimaBrowser exist only from then on; empty or null HTML is ignored, so the
            // browser keeps its last page.
            VM.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(VM.HtmlAnteprima) && !string.IsNullOrEmpty(VM.HtmlAnteprima)) AnteprimaBrowser.NavigateToString(VM.HtmlAnteprima); };

            p_idFattura = idFattura;
            VM.Credenziali = credenziali;
        }

        private void AnteprimaWindowModel_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(this, e.ExceptionObject.ToString(), "Si è verificato un errore", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void AnteprimaWindowModel_TipoServizioNonGestito(object sender, EventArgs e)
        {
            MessageBox.Show(this, "Questo tipo di servizio non è al momento gestito.", "Attenzione!", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void AnteprimaWindowModel_StatoRespintaNonValido(object sender, EventArgs e)
        {
            MessageBox.Show(this, "Non è possibile salvare le modifiche agli stati in quanto almeno una fattura è in stato \"Respinta\".", "Attenzione!", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void InterrogaRicevuteWindowModel_RichiestaCartellaDownload(object sender, RequestStringEventArgs e)
        {
            // The WinForms dialog is disposed by the using block; if the user cancels,
            // RequestedString is left as it was, so the requester sees no new folder.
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

        private void StatoCbx_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete or Backspace clears the state filter entirely, and Handled stops the combo
            // box from also processing the key.
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                e.Handled = true;
                VM.Filtri.Stato = null;
            }
        }

        private void StampaAnteprimaBtn_Click(object sender, RoutedEventArgs e)
        {
            // Document is the browser's untyped COM document, hence dynamic; in execCommand, true
            // asks for the print dialog to be shown rather than printing silently.
            dynamic document = AnteprimaBrowser.Document;
            document.execCommand("Print", true, null);
        }

        private void AnteprimaWindowModel_PortareInPrimoPiano(object sender, EventArgs e)
        {
            this.Activate();
        }

        private void AnteprimaWindowModel_FileExcelEsportato(object sender, EventArgs e)
        {
            MessageBox.Show(this, "L'elenco è stato salvato in formato Excel.", "Esportazione completata", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void AnteprimaWindowModel_FatturaSemplificataNonGestita(object sender, EventArgs e)
        {
            MessageBox.Show(this, "La fattura elettronica semplificata non è al momento gestita.", "Formato non gestito", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void AnteprimaWnd_Loaded(object sender, RoutedEventArgs e)
        {
            // The lookup result goes straight to the preview command; if that command sets
            // HtmlAnteprima, the constructor's subscription displays it.
            var estremi = GestioneDatabase.RicercaFatturainDatabase(VM.Credenziali, p_idFattura);
            VM.AnteprimaCommand.Execute(estremi);
        }
    }
}
