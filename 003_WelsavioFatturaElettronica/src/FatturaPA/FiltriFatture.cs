using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// Filters of the received-invoices search, kept as JSON in Settings.Default.FiltriInterrogaPassive;
    /// a null filter is not applied. Each change is notified, so the window's controls follow it.
    /// </summary>
    public class FiltriFatturePassive : INotifyPropertyChanged
    {
        DateTime? _daDataRicezione, _aDataRicezione, _daDataFattura, _aDataFattura;
        string _cfPivaFornitore, _nomeFornitore;
        StatoGestionale? _stato;

        public DateTime? DaDataRicezione { get => _daDataRicezione; set => Imposta(ref _daDataRicezione, value); }
        public DateTime? ADataRicezione { get => _aDataRicezione; set => Imposta(ref _aDataRicezione, value); }
        public string CfPivaFornitore { get => _cfPivaFornitore; set => Imposta(ref _cfPivaFornitore, value); }
        public string NomeFornitore { get => _nomeFornitore; set => Imposta(ref _nomeFornitore, value); }
        public DateTime? DaDataFattura { get => _daDataFattura; set => Imposta(ref _daDataFattura, value); }
        public DateTime? ADataFattura { get => _aDataFattura; set => Imposta(ref _aDataFattura, value); }
        public StatoGestionale? Stato { get => _stato; set => Imposta(ref _stato, value); }

        public event PropertyChangedEventHandler PropertyChanged;

        void Imposta<T>(ref T campo, T valore, [CallerMemberName] string nome = null)
        {
            if (Equals(campo, valore))
            {
                return;
            }
            campo = valore;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nome));
        }
    }

    /// <summary>
    /// Filters of the sent-invoices window, kept as JSON in Settings.Default.FiltriInterrogaAttive.
    /// </summary>
    public class FiltriFattureAttive
    {
        public Stato? StatoSDI { get; set; }
    }
}
