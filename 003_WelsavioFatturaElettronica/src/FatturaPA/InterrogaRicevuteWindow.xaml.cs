/*
 * Window code that shows a list of receipts or invoices, either queried from a remote service with
 * credentials or read from a local folder of XML files. Each constructor picks one of these modes.
 * In local mode the Loaded handler makes sure a valid folder exists, asking for one if needed,
 * then hands it to the view model and runs its local load command. The view model raises events
 * for errors, confirmations, file and folder choices and results; the handlers here answer with
 * message boxes or dialogs and write the user's answer back into the event arguments.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Microsoft.Win32;
using System.Windows;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// Visualizza l'elenco delle ricevute rilevate da Sistema di Interscambio.
    /// </summary>
    public partial class InterrogaRicevuteWindow : System.Windows.Window
    {
        /// <summary>
        /// Resolves the "viewModel" resource on every access, so it only works after
        /// InitializeComponent has loaded the XAML resources.
        /// </summary>
        public InterrogaRicevuteWindowModel VM => (InterrogaRicevuteWindowModel) FindResource("viewModel");

        /// <summary>
        /// True only when the folder constructor was used; Loaded does nothing when it is false.
        /// </summary>
        readonly bool usoCartellaLocale;

        /// <summary>
        /// Used only in local mode; copied to the view model on load to choose between received and
        /// issued invoices.
        /// </summary>
        readonly bool fattureLocaliRicevute;

        /// <summary>
        /// May be replaced in Loaded by the folder the user picks.
        /// </summary>
        string percorsoCartellaLocale;

        public InterrogaRicevuteWindow(CredenzialiServizio credenziali)
        {
            InitializeComponent();
            // Null or empty preview HTML is ignored, so the browser keeps showing the previous
            // page.
            VM.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(VM.HtmlAnteprima) && !string.IsNullOrEmpty(VM.HtmlAnteprima)) AnteprimaBrowser.NavigateToString(VM.HtmlAnteprima); };
            usoCartellaLocale = false;
            // In this mode Loaded does no work, so loading the list is left to the view model's
            // own commands.
            VM.Credenziali = credenziali;
        }

        public InterrogaRicevuteWindow(string percorsoCartellaLocale, bool ricevute)
        {
            InitializeComponent();
            VM.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(VM.HtmlAnteprima) && !string.IsNullOrEmpty(VM.HtmlAnteprima)) AnteprimaBrowser.NavigateToString(VM.HtmlAnteprima); };
            // The path is not checked here; Loaded checks it and asks for a folder if it is empty
            // or missing.
            this.percorsoCartellaLocale = percorsoCartellaLocale;
            usoCartellaLocale = true;
            if (ricevute)
            {
                Title = "Interroga fatture ricevute da cartella locale";
                fattureLocaliRicevute = true;
            }
            else
            {
                Title = "Interroga fatture emesse da cartella locale";
                fattureLocaliRicevute = false;
            }
        }

        private void InterrogaRicevuteWindowModel_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ToString on the exception object gives the full text, including the stack trace when
            // one exists.
            MessageBox.Show(
                this, 
                e.ExceptionObject.ToString(),
                "Si è verificato un errore",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }

        private void InterrogaRicevuteWindowModel_TipoServizioNonGestito(object sender, EventArgs e)
        {
            MessageBox.Show(
                this,
                "Questo tipo di servizio non è al momento gestito.",
                "Attenzione!",
                MessageBoxButton.OK,
                MessageBoxImage.Warning
            );
        }

        private void StatoCbx_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete)
            {
                // Marking the key handled stops the combo box from acting on Back or Delete
                // itself, and setting Stato to null clears the state filter.
                e.Handled = true;
                VM.Filtri.Stato = null;
            }
        }

        private void InterrogaRicevuteWindowModel_ConfermaAggiornamento(object sender, ConfirmationEventArgs e)
        {
            // Result is true only when the user answers Yes.
            e.Result = MessageBox.Show(
                this,
                "Salvare le modifiche apportate agli stati?",
                "Salvare stati?",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            ) == MessageBoxResult.Yes;
        }

        private void StampaAnteprimaBtn_Click(object sender, RoutedEventArgs e)
        {
            // The browser's document object is called late-bound through dynamic; passing true to
            // execCommand asks for the print dialog to be shown.
            dynamic doc = AnteprimaBrowser.Document;
            doc.execCommand("Print", true, null);
        }

        private void InterrogaRicevuteWindowModel_StatoRespintaNonValido(object sender, EventArgs e)
        {
            MessageBox.Show(
                this,
                "Non è possibile salvare le modifiche agli stati in quanto almeno una fattura è in stato \"Respinta\".",
                "Attenzione!",
                MessageBoxButton.OK,
                MessageBoxImage.Warning
            );
        }

        private void InterrogaRicevuteWindowModel_RichiestaCartellaDownload(object sender, RequestStringEventArgs e)
        {
            using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.Description = "Cartella in cui scaricare i file";
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // If the user cancels, RequestedString keeps whatever value the view model put
                    // in it.
                    e.RequestedString = fbd.SelectedPath;
                }
            }
        }

        private void InterrogaRicevuteWindowModel_DownloadCompleted(object sender, RequestStringEventArgs e)
        {
            MessageBox.Show(
                this,
                $"File {e.RequestedString} salvato correttamente.",
                "File scaricato",
                MessageBoxButton.OK,
                MessageBoxImage.Information
            );
        }

        private void InterrogaRicevuteWindowModel_FileExcelEsportato(object sender, EventArgs e)
        {
            MessageBox.Show(
                this,
                "L'elenco è stato salvato in formato Excel.",
                "Esportazione completata",
                MessageBoxButton.OK,
                MessageBoxImage.Information
            );
        }

        private void InterrogaRicevuteWindowModel_RichiestaFileExcel(object sender, RequestStringEventArgs e)
        {
            var sfd = new SaveFileDialog();
            sfd.Title = "Salva elenco in formato Excel";
            sfd.Filter = "File di Excel|*.xlsx";
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            if (sfd.ShowDialog(this) == true)
            {
                e.RequestedString = sfd.FileName;
            }
        }

        private void InterrogaRicevuteWindowModel_FatturaSemplificataNonGestita(object sender, EventArgs e)
        {
            MessageBox.Show(
                this,
                "La fattura elettronica semplificata non è al momento gestita.",
                "Formato non gestito",
                MessageBoxButton.OK,
                MessageBoxImage.Warning
            );
        }

        private void InterrogaRicevuteWnd_Loaded(object sender, RoutedEventArgs e)
        {
            if (usoCartellaLocale)
            {
                // A path that is empty or does not exist leads to a folder picker.
                if (String.IsNullOrEmpty(percorsoCartellaLocale) || !Directory.Exists(percorsoCartellaLocale))
                {
                    using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        fbd.Description = "Cartella in cui sono presenti i file XML";
                        if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            percorsoCartellaLocale = fbd.SelectedPath;
                        }
                    }
                }

                // Checked again because the user may cancel the picker, leaving the path still
                // invalid.
                if (String.IsNullOrEmpty(percorsoCartellaLocale) || !Directory.Exists(percorsoCartellaLocale))
                {
                    try
                    {
                        // Setting DialogResult throws InvalidOperationException when the window
                        // was opened with Show rather than ShowDialog; the catch then closes the
                        // window directly.
                        DialogResult = false;
                    }
                    catch
                    {
                        Close();
                    }
                }
                else
                {
                    // Folder and mode are set before the command runs; the command is given no
                    // parameter.
                    VM.PercorsoCartellaLocale = percorsoCartellaLocale;
                    VM.FattureLocaliRicevute = fattureLocaliRicevute;
                    VM.CaricaElencoLocaleCommand.Execute(null);
                }
            }
        }

        private void InterrogaRicevuteWindowModel_ArchiviareFattura(object sender, ConfirmationEventArgs e)
        {
            // Result is true only when the user answers Yes.
            e.Result = MessageBox.Show(
                this,
                "Archiviare la fattura per evitare di importarla nuovamente?",
                "Archiviare la fattura?",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            ) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Runs the view model's query again after an import. Any exception is logged rather than
        /// rethrown, so an awaiting caller is not faulted by a failed refresh.
        /// </summary>
        public async Task AggiornaElencoDopoImport()
        {
            try
            {
                await VM.InterrogaAsync();
            }
            catch (Exception e)
            {
                // The method name is passed as context for the log entry.
                Utility.LogEccezione(nameof(AggiornaElencoDopoImport), e);
            }
        }
    }
}
