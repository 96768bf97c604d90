using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Welsavio.FatturaElettronica
{
    /// <summary>
    /// With no class interface generated, COM clients reach these members only through
    /// IRiepilogoFatture, and the fixed Guid keeps the class identity stable across builds.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5F798A4E-73A9-4054-8FFA-25D4D7990B69")]
    [ComVisible(true)]
    public class RiepilogoFatture : ObservableCollection<RiepilogoFattura>, IRiepilogoFatture
    {
        /// <summary>
        /// Aggiunge alla lista
        /// </summary>
        /// <param name="idWelsavio">Id del sistema proprietario delle fatture</param>
        /// <param name="tipoDoc">Tipo del documento fiscale</param>
        /// <param name="dataFattura">Data della fattura</param>
        /// <param name="nFattura">Numero della fattura</param>
        /// <param name="suffisso">Suffisso della fattura</param>
        /// <param name="importoFattura">Importo totale della fattura</param>
        /// <param name="cedente">Denominazione o Nome e Cognome del cedente</param>
        /// <param name="cedenteCodiceFiscale">Codice fiscale del cedente</param>
        /// <param name="cedentePartitaIva">Partita IVA del cedente</param>
        /// <param name="cessionario">Denominazione o Nome e Cognome del cessionario</param>
        /// <param name="cessionarioCodiceFiscale">Codice fiscale del cessionario</param>
        /// <param name="idFattura">Id della fattura</param>
        /// <param name="idSdi">Id SDI della fattura</param>
        /// <param name="stato">Stato della fattura</param>
        /// <param name="statoConservazione">Stato della conservazione della fattura</param>
        public void AddNew(string idWelsavio, string tipoDoc, DateTime dataFattura, string nFattura, 
            string suffisso, double importoFattura, string cedente, string cedenteCodiceFiscale, 
            string cedentePartitaIva, string cessionario, string cessionarioCodiceFiscale, 
            int idFattura, int idSdi, Stato stato, StatoConservazione statoConservazione)
        {
            // Adding goes through the ObservableCollection, so each call raises CollectionChanged
            // and bound WPF views refresh; duplicates are not checked and are appended again.
            Add(new RiepilogoFattura { IdWelsavio = idWelsavio, TipoDoc = tipoDoc,
                DataFattura = dataFattura, NFattura = nFattura, Suffisso = suffisso,
                ImportoFattura = importoFattura, Cedente = cedente, 
                CedenteCodiceFiscale = cedenteCodiceFiscale, CedentePartitaIva = cedentePartitaIva,
                Cessionario = cessionario, CessionarioCodiceFiscale = cessionarioCodiceFiscale,
                IdFattura = idFattura, IdSdi = idSdi, Stato = stato,
                StatoConservazione = statoConservazione });
        }

        /// <summary>
        /// Copia la lista in un array di RiepilogoFattura
        /// </summary>
        public RiepilogoFattura[] ToArray()
        {
            // The array is sized on the current Count, so an empty list yields an empty array
            // rather than null.
            var arr = new RiepilogoFattura[Count];
            // The copy is shallow: array slots refer to the same RiepilogoFattura objects, so
            // edits through the array affect the list items.
            CopyTo(arr, 0);
            return arr;
        }

        /// <summary>
        /// Restituisce un elemento specifico della collezione
        /// </summary>
        /// <param name="index">Indice dell'elemento</param>
        public RiepilogoFattura ItemAt(int index)
        {
            // Gives COM clients an indexed accessor; an index below zero or at or beyond Count
            // throws ArgumentOutOfRangeException.
            return this[index];
        }
    }
}
