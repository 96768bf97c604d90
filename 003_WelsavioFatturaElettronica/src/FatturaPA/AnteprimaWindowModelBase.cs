/*
 * Backs an invoice preview and download window. The user picks an invoice from Risultato, and the
 * commands either render its XML to HTML through an embedded XSLT stylesheet or write the XML, or
 * the invoice's attachments, to a folder. The XML comes from the EstremiFattura itself when
 * present. Otherwise it comes from GestioneDatabase (preview only) or from the WebTec service, and
 * fetched text is stored back on the invoice so later calls reuse it. Each command holds IsBusy
 * for its whole run, which disables all three commands. The window takes part only through events:
 * it supplies the target folder and is told of completed downloads, unsupported service types and
 * exceptions, which are caught here rather than thrown.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Welsavio.FatturaElettronica.Database;
using Welsavio.FatturaElettronica.View.ViewModel;
using Welsavio.FatturaElettronica.WebTec;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.IO.Packaging;
using Welsavio.FatturaElettronica.Properties;
using System.Text.RegularExpressions;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// Derived classes can override Credenziali, the only virtual member, and can replace Risultato
    /// and IsBusy through their protected setters.
    /// </summary>
    public abstract class AnteprimaWindowModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty collection, so IndiceFatturaSelezionata can read Count before any
        /// result is loaded.
        /// </summary>
        ObservableCollection<EstremiFattura> _risultato = new ObservableCollection<EstremiFattura>();
        private bool _isBusy;
        int _stileHtml;

        public bool IsBusy
        {
            get => _isBusy;
            protected set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    // Raising change for the command properties makes bindings fetch them again,
                    // and each getter builds a new RelayCommand whose CanExecute reads IsBusy.
                    OnPropertyChanged("AnteprimaCommand");
                    OnPropertyChanged("ScaricaSelezionataCommand");
                    OnPropertyChanged("ScaricaAllegatiCommand");
                    OnPropertyChanged(nameof(IsBusy));
                    // Also asks WPF to re-query CanExecute on every command, so buttons enable
                    // again as soon as a download or preview finishes.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public int StileHtml
        {
            get => _stileHtml;
            set
            {
                if (_stileHtml != value)
                {
                    _stileHtml = value;
                    OnPropertyChanged(nameof(StileHtml));
                    // Changing the style rebuilds HtmlAnteprima for the selected invoice at once:
                    // 0 picks one embedded stylesheet and any other value picks the other (see
                    // GeneraHtml).
                    GeneraHtml();
                }
            }
        }


        CredenzialiServizio _credenziali;
        public virtual CredenzialiServizio Credenziali
        {
            get => _credenziali;
            set
            {
                if (Equals(_credenziali, value))
                {
                    return;
                }
                _credenziali = value;
                // The download command can execute only with credentials set, so its binding is
                // refreshed whenever they change.
                OnPropertyChanged(nameof(ScaricaSelezionataCommand));
                OnPropertyChanged(nameof(Credenziali));
            }
        }


        public ObservableCollection<EstremiFattura> Risultato
        {
            get => _risultato;
            protected set
            {
                if (Equals(_risultato, value))
                {
                    return;
                }
                _risultato = value;
                // The index depends on the collection, so a new collection without a new selection
                // still changes IndiceFatturaSelezionata.
                OnPropertyChanged(nameof(IndiceFatturaSelezionata));
                OnPropertyChanged(nameof(Risultato));
            }
        }

        EstremiFattura _fatturaSelezionata;
        public EstremiFattura FatturaSelezionata
        {
            get => _fatturaSelezionata;
            set
            {
                if (Equals(_fatturaSelezionata, value))
                {
                    return;
                }
                _fatturaSelezionata = value;
                // Both the index and AnteprimaDisponibile are derived from the selection, so they
                // are announced together with it.
                OnPropertyChanged(nameof(IndiceFatturaSelezionata));
                OnPropertyChanged(nameof(AnteprimaDisponibile));
                OnPropertyChanged(nameof(FatturaSelezionata));
            }
        }

        public int IndiceFatturaSelezionata
        {
            get
            {
                // Returns -1 for an empty list or no selection. IndexOf also gives -1 when the
                // selected invoice is not in the current Risultato, for instance after the
                // collection was replaced.
                if (Risultato.Count > 0 && FatturaSelezionata != null)
                {
                    return Risultato.IndexOf(FatturaSelezionata);
                }
                else
                {
                    return -1;
                }
            }
        }


        /// <summary>
        /// True only once XML has been loaded onto the selected invoice, by a preview or a
        /// download.
        /// </summary>
        public bool AnteprimaDisponibile => !string.IsNullOrEmpty(FatturaSelezionata?.Xml);

        bool _anteprimaAperta;
        public bool AnteprimaAperta
        {
            get => _anteprimaAperta;
            set
            {
                if (_anteprimaAperta == value)
                {
                    return;
                }
                _anteprimaAperta = value;
                OnPropertyChanged(nameof(AnteprimaAperta));
            }
        }

        string _htmlAnteprima;
        public string HtmlAnteprima
        {
            get => _htmlAnteprima;
            private set
            {
                // The comparison is ordinal, so any change in the text notifies. Because
                // GeneraHtml first clears and then sets the text, regenerating a non-empty preview
                // raises two notifications, the first with an empty string.
                if (string.Equals(_htmlAnteprima, value, StringComparison.Ordinal))
                {
                    return;
                }
                _htmlAnteprima = value;
                OnPropertyChanged(nameof(HtmlAnteprima));
            }
        }

        int _conteggioFatture;
        public int ConteggioFatture
        {
            get => _conteggioFatture;
            private set
            {
                if (_conteggioFatture == value)
                {
                    return;
                }
                _conteggioFatture = value;
                OnPropertyChanged(nameof(ConteggioFatture));
            }
        }

        decimal _totaleFatture;
        public decimal TotaleFatture
        {
            get => _totaleFatture;
            private set
            {
                // object.Equals compares decimal values, so 1.0m replacing 1.00m raises no
                // notification even though the scale differs.
                if (Equals(_totaleFatture, value))
                {
                    return;
                }
                _totaleFatture = value;
                OnPropertyChanged(nameof(TotaleFatture));
            }
        }

        int _conteggioModificate;
        public int ConteggioModificate
        {
            get => _conteggioModificate;
            private set
            {
                if (_conteggioModificate == value)
                {
                    return;
                }
                _conteggioModificate = value;
                OnPropertyChanged(nameof(ConteggioModificate));
            }
        }

        /// <summary>
        /// Gestisce il click sul pulsante relativo, vale a dire la preview sulla fattura selezionata
        /// </summary>
        public ICommand AnteprimaCommand => new RelayCommand(
                async o => await AnteprimaAsync((EstremiFattura)o),
                o => o is EstremiFattura && !IsBusy);

        /// <summary>
        /// Receives the invoice as its command parameter rather than reading FatturaSelezionata. It
        /// can run only when idle and with credentials set.
        /// </summary>
        public ICommand ScaricaSelezionataCommand => new RelayCommand(
                async (o) => await ScaricaSelezionatoAsync((EstremiFattura)o),
                o => o is EstremiFattura && !IsBusy && Credenziali != null
            );

        /// <summary>
        /// Enabled only for an invoice whose HaAllegati is true. ScaricaAllegati checks the same
        /// flag again, so a direct Execute with such an invoice does nothing.
        /// </summary>
        public ICommand ScaricaAllegatiCommand => new RelayCommand(
                o => ScaricaAllegati((EstremiFattura)o),
                o => o is EstremiFattura && ((EstremiFattura)o).HaAllegati && !IsBusy
                );

        /// <summary>
        /// Ritorna il file chiamato in causa
        /// </summary>
        private async Task ScaricaSelezionatoAsync(EstremiFattura fatt)
        {
            try
            {
                // Busy is set before asking for a folder, so the commands stay disabled while the
                // folder request is handled. A null or empty folder means none was given, and
                // nothing else happens.
                IsBusy = true;
                string percorsoCartella = OnRichiestaCartellaDownload();
                if (!string.IsNullOrEmpty(percorsoCartella))
                {
                    // Completion names the file actually written, and is not raised when none was.
                    string percorsoFile = await ScaricaInCartellaAsync(fatt, percorsoCartella);
                    if (percorsoFile != null)
                        OnDownloadCompleted(percorsoFile);
                }
            }
            catch (Exception ex)
            {
                OnUnhandledException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        string FixIllegalFileName(string fileName)
        {
            // Builds an escaped character class of every character the platform forbids in file
            // names. For example, on Windows "fattura:1.pdf" becomes "fattura_1.pdf". The regex is
            // built anew on each call.
            Regex regex = new Regex(string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))), RegexOptions.Compiled);

            return regex.Replace(fileName, "_");
        }

        private void ScaricaAllegati(EstremiFattura fatt)
        {
            try
            {
                // Returning here still runs the finally block, so IsBusy is reset even though it
                // was never set.
                if (fatt == null || !fatt.HaAllegati)
                    return;
                IsBusy = true;
                string percorsoCartella = OnRichiestaCartellaDownload();
                if (!string.IsNullOrEmpty(percorsoCartella))
                {
                    foreach (var allegato in fatt.Allegati)
                    {
                        // Each attachment is written under its sanitized key and replaces any file
                        // with that name. Two keys that sanitize to the same name leave only the
                        // later attachment.
                        string fileName = FixIllegalFileName(allegato.Key);
                        System.IO.File.WriteAllBytes(Path.Combine(percorsoCartella, fileName), allegato.Value);
                    }
                    // Completion reports the folder, not the individual files. If an exception is
                    // thrown partway, earlier files stay on disk and this event is skipped.
                    OnDownloadCompleted(percorsoCartella);
                }
            }
            catch (Exception ex)
            {
                OnUnhandledException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Ritorna il file chiamato in causa: its path, or null when nothing was written.
        /// </summary>
        private async Task<string> ScaricaInCartellaAsync(EstremiFattura fatt, string percorsoCartella)
        {
            // Without credentials nothing is written, even when XML is already cached on the
            // invoice.
            if (fatt == null || Credenziali == null)
                return null;
            string percorsoFile = Path.Combine(percorsoCartella, fatt.NomeFileXml);
            // A trailing .p7m, matched in any case, is stripped so the saved name keeps the inner
            // extension.
            if (percorsoFile.ToLower().EndsWith(".p7m"))
            {
                percorsoFile = percorsoFile.Substring(0, percorsoFile.Length - 4);
            }
            // The invoice id goes before the extension, which keeps two invoices with the same
            // file name apart. For example, folder C:\Out with NomeFileXml "fattura.xml.p7m" and
            // IdFattura 42 gives C:\Out\fattura.xml, then C:\Out\fattura_42.xml.
            percorsoFile = Path.Combine(Path.GetDirectoryName(percorsoFile), Path.GetFileNameWithoutExtension(percorsoFile) + "_" + fatt.IdFattura.ToString() + Path.GetExtension(percorsoFile));
            // Cached XML is written straight away, without contacting any service.
            if (!string.IsNullOrEmpty(fatt.Xml))
            {
                if (File.Exists(percorsoFile))
                {
                    File.Delete(percorsoFile);
                }
                // File.WriteAllText writes UTF-8 without a byte order mark and replaces any
                // existing content.
                File.WriteAllText(percorsoFile, fatt.Xml);
            }
            else if (Credenziali.TipoServizio == TipoServizio.WebTec)
            {
                var service = new WebTecServiceProxy(Credenziali.WebTecHostUrl, Credenziali.WebTecRoot, Credenziali.WebTecDbName);
                // The fetch runs on a pool thread so the UI thread is free while waiting. The
                // result is stored on the invoice, so a later preview or download uses it without
                // another call.
                fatt.Xml = await Task.Run(() => service.OttieniXmlFattura(Credenziali.Utente, Credenziali.Password, fatt.IdFattura, null));
                if (!string.IsNullOrWhiteSpace(fatt.Xml))
                {
                    if (File.Exists(percorsoFile))
                    {
                        File.Delete(percorsoFile);
                    }
                    File.WriteAllText(percorsoFile, fatt.Xml);
                }
                else
                    return null;
            }
            else
            {
                // Only WebTec is supported. Any other service type is reported through
                // TipoServizioNonGestito.
                OnTipoServizioNonGestito();
                return null;
            }
            return percorsoFile;
        }

        /// <summary>
        /// Gestisce il click sul pulsante relativo, vale a dire la preview sulla fattura selezionata
        /// </summary>
        async Task AnteprimaAsync(EstremiFattura fatt)
        {
            try
            {
                // Set before the null check, so the early return still passes through the finally
                // block that clears it.
                IsBusy = true;

                if (fatt == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(fatt.Xml))
                {
                    // The database read runs synchronously on the calling thread, before any
                    // await, and is tried only when no XML is cached.
                    fatt.Xml = GestioneDatabase.LeggiFileXML(Credenziali, fatt);
                }

                if (!string.IsNullOrEmpty(fatt.Xml))
                {
                    MostraAnteprima(fatt);
                }
                else if (Credenziali != null)
                {                    
                    // Reached only when neither the cache nor the database gave any XML.
                    if (Credenziali.TipoServizio == TipoServizio.WebTec)
                    {
                        var service = new WebTecServiceProxy(Credenziali.WebTecHostUrl, Credenziali.WebTecRoot, Credenziali.WebTecDbName);
                        fatt.Xml = await Task.Run(() => service.OttieniXmlFattura(Credenziali.Utente, Credenziali.Password, fatt.IdFattura, null));
                        // An empty or whitespace reply ends the preview silently: no event is
                        // raised and no preview opens.
                        if (!string.IsNullOrWhiteSpace(fatt.Xml))
                        {
                            MostraAnteprima(fatt);
                            return;
                        }
                    }
                    else
                    {
                        OnTipoServizioNonGestito();
                    }
                }
            }
            catch (Exception ex)
            {
                OnUnhandledException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        void MostraAnteprima(EstremiFattura fatt)
        {
            if (fatt == null)
                return;
            // The selection must be set first, because GeneraHtml reads FatturaSelezionata rather
            // than taking the invoice as an argument.
            FatturaSelezionata = fatt;
            GeneraHtml();
            // Attachments are decoded only after the HTML is built. If the transform throws, this
            // step and AnteprimaAperta are skipped, and the exception reaches the handler in
            // AnteprimaAsync.
            FatturaSelezionata.DecodificaAllegati();
            // The preview opens only when the transform produced text. It is never set to false
            // here, so a preview that is already open stays open.
            AnteprimaAperta = !string.IsNullOrEmpty(HtmlAnteprima);
        }

        protected void GeneraHtml()
        {
            HtmlAnteprima = string.Empty; //Inizializziamo il buffer per evitare che venga visualizzata un'anteprima vecchia in caso di errori nel nuova

            if (!string.IsNullOrEmpty(FatturaSelezionata?.Xml))
            {
                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                var utility = new FEUtility();
                // The XML passes through FEUtility.PulisciXml before parsing. The stylesheet is an
                // embedded resource of this assembly. If the named resource is missing,
                // GetManifestResourceStream returns null and XmlReader.Create throws.
                using (StringReader stringReader = new StringReader(utility.PulisciXml(FatturaSelezionata.Xml)))
                using (XmlReader xmlReader = XmlReader.Create(stringReader))
                using (Stream xsltStream = thisAssembly.GetManifestResourceStream("Welsavio.FatturaElettronica.XSLT." + (StileHtml == 0 ? "FoglioStileAssoSoftware23102020" : "FatturaOrdinaria") + ".xsl"))
                using (XmlReader xsltReader = XmlReader.Create(xsltStream))
                using (var outputStream = new MemoryStream())
                using (XmlTextWriter xmlOutput = new XmlTextWriter(outputStream, Encoding.UTF8))
                using (StreamReader outputReader = new StreamReader(outputStream, Encoding.UTF8))
                {
                    // The stylesheet is loaded and compiled on every call, including each
                    // StileHtml change.
                    var compiledTransformation = new XslCompiledTransform();
                    compiledTransformation.Load(xsltReader);
                    compiledTransformation.Transform(xmlReader, xmlOutput);
                    // After the transform the stream is positioned at its end. Rewinding it lets
                    // the reader return the whole output.
                    outputStream.Position = 0;
                    HtmlAnteprima = outputReader.ReadToEnd();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) =>
                                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #region Gestione Eventi

        public event UnhandledExceptionEventHandler UnhandledException;
        /// <summary>
        /// Exceptions are passed to handlers marked as not terminating.
        /// </summary>
        protected void OnUnhandledException(Exception ex) => UnhandledException?.Invoke(this, new UnhandledExceptionEventArgs(ex, false));

        public event EventHandler TipoServizioNonGestito;
        protected void OnTipoServizioNonGestito() => TipoServizioNonGestito?.Invoke(this, EventArgs.Empty);

        public event EventHandler<RequestStringEventArgs> RichiestaCartellaDownload;
        /// <summary>
        /// Handlers answer by filling RequestedString. With no subscriber, the value is whatever
        /// the new args hold, and callers treat null or empty as no folder given.
        /// </summary>
        protected string OnRichiestaCartellaDownload()
        {
            var args = new RequestStringEventArgs();
            RichiestaCartellaDownload?.Invoke(this, args);
            return args.RequestedString;
        }

        public event EventHandler<RequestStringEventArgs> DownloadCompleted;
        /// <summary>
        /// Reuses RequestStringEventArgs to carry a path: the written file for a single invoice, or
        /// the folder for attachments.
        /// </summary>
        protected void OnDownloadCompleted(string path)
        {
            var args = new RequestStringEventArgs() { RequestedString = path };
            DownloadCompleted?.Invoke(this, args);
        }
        /// <summary>
        /// Declared for the windows that wire them (state changes, Excel export, simplified
        /// invoices); nothing in the view models raises them yet.
        /// </summary>
        public event EventHandler StatoRespintaNonValido;
        public event EventHandler FileExcelEsportato;
        public event EventHandler FatturaSemplificataNonGestita;
        public event EventHandler<ConfirmationEventArgs> ConfermaAggiornamento;
        public event EventHandler<RequestStringEventArgs> RichiestaFileExcel;

        public event EventHandler PortareInPrimoPiano;
        protected void OnPortareInPrimoPiano()
        {
            PortareInPrimoPiano?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
