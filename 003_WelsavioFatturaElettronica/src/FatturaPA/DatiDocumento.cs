/*
 * Converts a deserialized FatturaPA invoice, in either the ordinary or the simplified schema, into
 * a flat, COM-visible DatiDocumento. The result holds supplier, customer, header data, VAT summary
 * rows, payments, withholdings, pension fund data and detail lines. Each ConvertiDatiFattura
 * overload reads only the first invoice body, builds DatiFornitore and DatiCliente from the
 * header, fills the document fields, then attaches each collection. The ordinary overload hands
 * each repeated XML block to a private helper that turns a null array into an empty one and skips
 * null entries. The simplified overload fills the VAT rows itself and leaves the other collections
 * empty.
 */
using Welsavio.FatturaElettronica.FatturaPA.Semplificata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Welsavio.FatturaElettronica.FatturaPA
{
    /// <summary>
    /// Registered for COM under a fixed GUID and ProgId. ClassInterfaceType.None means no class
    /// interface is generated, so COM clients reach the properties only through IDatiDocumento. The
    /// GUID must stay the same for existing registrations to keep resolving.
    /// </summary>
    [Guid("09CE1943-9F37-4648-B7A3-519890D7C64A")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DinFE.FEUtility")]
    public class DatiDocumento : IDatiDocumento
    {
        // Indentificativo univoco del documento su WelsavioDB
        public int IdFattura { get; set; }
        // Identificativo univoco del documento su SdI
        public string IdSDI { get; set; }
        // Fattura, Nota di Credito, ecc
        public string TipoDocumento { get; set; }
        // Codice del tipo documento TD01, TD02, ...
        public string TD { get; set; }
        // Codice divisa ISO 4217 Standard (EUR / USD / ecc)
        public string Divisa { get; set; }
        // Numero documento
        public string Numero { get; set; }
        // Data fattura
        public DateTime Data { get; set; } = DateTime.Today;
        // Importo totale documento
        public double ImportoTotaleDocumento { get; set; }
        // Dati del cessionario committente
        public DatiCliente Cliente { get; set; } = new DatiCliente();
        // Dati del cedente prestatore
        public DatiFornitore Fornitore { get; set; } = new DatiFornitore();
        // Calce Documento (rappresenta il DatiRiepilogo della fattura)
        public DatiCalce[] Calce { get; set; }
        // Dati Pagamento
        public DatiPagamento[] Pagamenti { get; set; }
        // Dati Ritenute
        public DatiRitenuta[] Ritenute { get; set; }
        // Dati Casse Previdenziali
        public DatiCassaPrevidenziale[] CassePrevidenziali { get; set; }
        // Righe documento
        public DatiLinea[] Righe { get; set; }
        // Arrotondamento
        public double Arrotondamento { get; set; }
        // Data ricezione fattura
        public DateTime DataRicezione { get; set; } = DateTime.Today;

        /// <summary>
        /// Maps an ordinary-schema FatturaElettronicaType into a new DatiDocumento. idFattura and
        /// dataRicezione are stored as given, and idSDI is stored as its decimal string. Only
        /// FatturaElettronicaBody[0] is read, so any further bodies in the same file are dropped.
        /// Parts accessed without ?. must be present, or a NullReferenceException ends the
        /// conversion. These are DatiAnagrafici, Anagrafica and its Items, Sede, DatiGenerali,
        /// DatiGeneraliDocumento, DatiBeniServizi and DatiRiepilogo.
        /// </summary>
        public static DatiDocumento ConvertiDatiFattura(FatturaElettronicaType fattura, int idFattura, long idSDI, DateTime dataRicezione)
        {
            #region Cedente Prestatore (Trasmittente)
            // IdFiscaleIVA and Contatti are read through ?., so when either is absent the matching
            // fields stay null instead of throwing. The customer block below copies no contact
            // fields at all.
            CedentePrestatoreType cedentePrestatore = fattura.FatturaElettronicaHeader.CedentePrestatore;
            DatiFornitore fornitore = new DatiFornitore
            {
                CodNazione = cedentePrestatore.DatiAnagrafici.IdFiscaleIVA?.IdPaese,
                PartitaIVA = cedentePrestatore.DatiAnagrafici.IdFiscaleIVA?.IdCodice,
                CodiceFiscale = cedentePrestatore.DatiAnagrafici.CodiceFiscale,
                Titolo = cedentePrestatore.DatiAnagrafici.Anagrafica.Titolo,
                CodEORI = cedentePrestatore.DatiAnagrafici.Anagrafica.CodEORI,
                Indirizzo = cedentePrestatore.Sede.Indirizzo,
                NumeroCivico = cedentePrestatore.Sede.NumeroCivico,
                CAP = cedentePrestatore.Sede.CAP,
                Comune = cedentePrestatore.Sede.Comune,
                Provincia = cedentePrestatore.Sede.Provincia,
                Telefono = cedentePrestatore.Contatti?.Telefono,
                Fax = cedentePrestatore.Contatti?.Fax,
                Email = cedentePrestatore.Contatti?.Email
            };
            // Anagrafica carries the name as an XML choice. Items holds the values, and
            // ItemsElementName says, index by index, which element each value came from. For
            // example, Items = [c, n] with ItemsElementName = [Cognome, Nome] sets Cognome and
            // Nome and leaves Denominazione null. A single Denominazione entry sets only
            // Denominazione. ItemsElementName must have an entry for every index of Items.
            for (int i = 0; i < cedentePrestatore.DatiAnagrafici.Anagrafica.Items.Length; i++)
            {
                // An element name outside the three handled cases matches no case, so its value is
                // ignored.
                switch (cedentePrestatore.DatiAnagrafici.Anagrafica.ItemsElementName[i])
                {
                    case ItemsChoiceType3.Cognome:
                        fornitore.Cognome = cedentePrestatore.DatiAnagrafici.Anagrafica.Items[i];
                        break;
                    case ItemsChoiceType3.Denominazione:
                        fornitore.Denominazione = cedentePrestatore.DatiAnagrafici.Anagrafica.Items[i];
                        break;
                    case ItemsChoiceType3.Nome:
                        fornitore.Nome = cedentePrestatore.DatiAnagrafici.Anagrafica.Items[i];
                        break;
                }
            }
            #endregion

            #region Cessionario Committente
            // Built the same way as the supplier but without Contatti, so Telefono, Fax and Email
            // keep whatever DatiCliente sets by default.
            CessionarioCommittenteType cessionarioCommittente = fattura.FatturaElettronicaHeader.CessionarioCommittente;
            DatiCliente cliente = new DatiCliente
            {
                CodNazione = cessionarioCommittente.DatiAnagrafici.IdFiscaleIVA?.IdPaese,
                PartitaIVA = cessionarioCommittente.DatiAnagrafici.IdFiscaleIVA?.IdCodice,
                CodiceFiscale = cessionarioCommittente.DatiAnagrafici.CodiceFiscale,
                Titolo = cessionarioCommittente.DatiAnagrafici.Anagrafica.Titolo,
                CodEORI = cessionarioCommittente.DatiAnagrafici.Anagrafica.CodEORI,
                Indirizzo = cessionarioCommittente.Sede.Indirizzo,
                NumeroCivico = cessionarioCommittente.Sede.NumeroCivico,
                CAP = cessionarioCommittente.Sede.CAP,
                Comune = cessionarioCommittente.Sede.Comune,
                Provincia = cessionarioCommittente.Sede.Provincia
            };
            // Same parallel-array choice decoding as for the supplier, here filling the customer's
            // Cognome, Nome or Denominazione.
            for (int i = 0; i < cessionarioCommittente.DatiAnagrafici.Anagrafica.Items.Length; i++)
            {
                switch (cessionarioCommittente.DatiAnagrafici.Anagrafica.ItemsElementName[i])
                {
                    case ItemsChoiceType3.Cognome:
                        cliente.Cognome = cessionarioCommittente.DatiAnagrafici.Anagrafica.Items[i];
                        break;
                    case ItemsChoiceType3.Denominazione:
                        cliente.Denominazione = cessionarioCommittente.DatiAnagrafici.Anagrafica.Items[i];
                        break;
                    case ItemsChoiceType3.Nome:
                        cliente.Nome = cessionarioCommittente.DatiAnagrafici.Anagrafica.Items[i];
                        break;
                }
            }
            #endregion

            #region DatiGenerali
            // Header values come only from the first body. The document's default Fornitore and
            // Cliente instances are replaced by the objects just built.
            DatiGeneraliType datiGenerali = fattura.FatturaElettronicaBody[0].DatiGenerali;
            // Arrotondamento and ImportoTotaleDocumento are cast straight to double without a
            // presence check. Data replaces the DateTime.Today default with the invoice date, and
            // DataRicezione takes the caller's value.
            DatiDocumento doc = new DatiDocumento
            {
                IdFattura = idFattura,
                IdSDI = idSDI.ToString(),
                Divisa = datiGenerali.DatiGeneraliDocumento.Divisa,
                Data = datiGenerali.DatiGeneraliDocumento.Data,
                Numero = datiGenerali.DatiGeneraliDocumento.Numero,
                Arrotondamento = (double)datiGenerali.DatiGeneraliDocumento.Arrotondamento,
                ImportoTotaleDocumento = (double)datiGenerali.DatiGeneraliDocumento.ImportoTotaleDocumento,
                DataRicezione = dataRicezione,
                Fornitore = fornitore,
                Cliente = cliente
            };
            // Sets both a readable label and the code text. TD16 to TD19 share the label
            // Autofattura and differ only in TD. Any member not listed falls to default, which
            // yields TipoDocumento "Fattura" and TD set to the bare "TD", so the exact code cannot
            // be recovered from TD.
            switch (datiGenerali.DatiGeneraliDocumento.TipoDocumento)
            {
                case TipoDocumentoType.TD01:
                    doc.TipoDocumento = "Fattura";
                    doc.TD = "TD01";
                    break;
                case TipoDocumentoType.TD02:
                    doc.TipoDocumento = "Acconto/Anticipo su Fattura";
                    doc.TD = "TD02";
                    break;
                case TipoDocumentoType.TD03:
                    doc.TipoDocumento = "Acconto/Anticipo su Parcella";
                    doc.TD = "TD03";
                    break;
                case TipoDocumentoType.TD04:
                    doc.TipoDocumento = "Nota di Credito";
                    doc.TD = "TD04";
                    break;
                case TipoDocumentoType.TD05:
                    doc.TipoDocumento = "Nota di Debito";
                    doc.TD = "TD05";
                    break;
                case TipoDocumentoType.TD06:
                    doc.TipoDocumento = "Parcella";
                    doc.TD = "TD06";
                    break;
                case TipoDocumentoType.TD16:
                    doc.TipoDocumento = "Autofattura";
                    doc.TD = "TD16";
                    break;
                case TipoDocumentoType.TD17:
                    doc.TipoDocumento = "Autofattura";
                    doc.TD = "TD17";
                    break;
                case TipoDocumentoType.TD18:
                    doc.TipoDocumento = "Autofattura";
                    doc.TD = "TD18";
                    break;
                case TipoDocumentoType.TD19:
                    doc.TipoDocumento = "Autofattura";
                    doc.TD = "TD19";
                    break;
                default:
                    doc.TipoDocumento = "Fattura";
                    doc.TD = "TD";
                    break;

            }
            #endregion

            #region DatiRiepilogo
            // One DatiCalce per DatiRiepilogo entry, in document order. DatiBeniServizi and its
            // DatiRiepilogo array are dereferenced directly, so a body without them throws here.
            List<DatiCalce> calce = new List<DatiCalce>();
            foreach (DatiRiepilogoType riepilogo in fattura.FatturaElettronicaBody[0].DatiBeniServizi.DatiRiepilogo)
            {
                // Numeric summary values are cast to double without *Specified checks. Natura and
                // EsigibilitaIVA are optional and are filled below.
                DatiCalce riga = new DatiCalce
                {
                    AliquotaIva = (double)riepilogo.AliquotaIVA,
                    ImponibileImporto = (double)riepilogo.ImponibileImporto,
                    Arrotondamento = (double)riepilogo.Arrotondamento,
                    Imposta = (double)riepilogo.Imposta,
                    RiferimentoNormativo = riepilogo.RiferimentoNormativo
                };
                // Runs only when Natura is present in the XML; otherwise riga.Natura keeps its
                // default. The label joins code and description, so N32 becomes "N3.2 - Non
                // Imponibili - cessioni intracomunitarie". Detail lines and pension fund rows
                // instead get the bare code from CodiceNatura. A NaturaType member without a case
                // here also leaves the default.
                if (riepilogo.NaturaSpecified)
                {
                    switch (riepilogo.Natura)
                    {
                        case NaturaType.N1:
                            riga.Natura = "N1 - Escluse ex art. 15";
                            break;
                        case NaturaType.N2:
                            riga.Natura = "N2 - Non soggette";
                            break;
                        case NaturaType.N21:
                            riga.Natura = "N2.1 - Non soggette ad IVA ai sensi degli artt. da 7 a 7-septies del DPR 633/72";
                            break;
                        case NaturaType.N22:
                            riga.Natura = "N2.2 - Non soggette - altri casi";
                            break;
                        case NaturaType.N3:
                            riga.Natura = "N3 - Non imponibili";
                            break;
                        case NaturaType.N31:
                            riga.Natura = "N3.1 - Non Imponibili - esportazioni";
                            break;
                        case NaturaType.N32:
                            riga.Natura = "N3.2 - Non Imponibili - cessioni intracomunitarie";
                            break;
                        case NaturaType.N33:
                            riga.Natura = "N3.3 - Non Imponibili - cessioni verso San Marino";
                            break;
                        case NaturaType.N34:
                            riga.Natura = "N3.4 - Non Imponibili - operazioni assimilate alle cessioni all'esportazione";
                            break;
                        case NaturaType.N35:
                            riga.Natura = "N3.5 - Non Imponibili - a seguito di dichiarazioni d'intento";
                            break;
                        case NaturaType.N36:
                            riga.Natura = "N3.6 - Non Imponibili - altre operazioni che non concorrono alla formazione del plafond";
                            break;
                        case NaturaType.N4:
                            riga.Natura = "N4 - Esenti";
                            break;
                        case NaturaType.N5:
                            riga.Natura = "N5 - Regime del margine / IVA non esposta in fattura";
                            break;
                        case NaturaType.N6:
                            riga.Natura = "N6 - Inversione contabile (per le operazioni in reverse charge ovvero nei casi di autofatturazione per acquisti extra UE di servizi ovvero per importazioni di beni nei soli casi previsti)";
                            break;
                        case NaturaType.N61:
                            riga.Natura = "N6.1 - Inversione contabile - cessione di rottami e altri materiali di recupero";
                            break;
                        case NaturaType.N62:
                            riga.Natura = "N6.2 - Inversione contabile - cessione di oro e argento puro";
                            break;
                        case NaturaType.N63:
                            riga.Natura = "N6.3 - Inversione contabile - subappalto nel settore edile";
                            break;
                        case NaturaType.N64:
                            riga.Natura = "N6.4 - Inversione contabile - cessione di fabbricati";
                            break;
                        case NaturaType.N65:
                            riga.Natura = "N6.5 - Inversione contabile - cessione di telefoni cellulari";
                            break;
                        case NaturaType.N66:
                            riga.Natura = "N6.6 - Inversione contabile - cessione di prodotti elettronici";
                            break;
                        case NaturaType.N67:
                            riga.Natura = "N6.7 - Inversione contabile - prestazioni comparto edile e settori connessi";
                            break;
                        case NaturaType.N68:
                            riga.Natura = "N6.8 - Inversione contabile - operazioni settore energetico";
                            break;
                        case NaturaType.N69:
                            riga.Natura = "N6.9 - Inversione contabile - altri casi";
                            break;
                        case NaturaType.N7:
                            riga.Natura = "N7 - IVA assolta in altro stato UE (vendite a distanza ex art. 40 c. 3 e 4 e art. 41 c. 1 lett. b,  DL 331/93; prestazione di servizi di telecomunicazioni, tele-radiodiffusione ed elettronici ex art. 7-sexies lett. f, g, art. 74-sexies DPR 633/72)";
                            break;
                    }
                }
                if (riepilogo.EsigibilitaIVASpecified)
                {
                    switch (riepilogo.EsigibilitaIVA)
                    {
                        case EsigibilitaIVAType.D:
                            riga.EsigibilitaIVA = "D - IVA ad esigibilità differita";
                            break;
                        case EsigibilitaIVAType.I:
                            riga.EsigibilitaIVA = "I - IVA ad esigibilità immediata";
                            break;
                        case EsigibilitaIVAType.S:
                            riga.EsigibilitaIVA = "S - Scissione dei pagamenti";
                            break;
                    }
                }

                calce.Add(riga);
            }
            // An empty DatiRiepilogo array gives an empty Calce array, not null.
            doc.Calce = calce.ToArray();
            #endregion

            #region DatiPagamento
            // The remaining collections go through helpers that return an empty array for a null
            // source, so every array property on the returned document is non-null.
            doc.Pagamenti = ConvertiDatiPagamento(fattura.FatturaElettronicaBody[0].DatiPagamento);
            #endregion

            #region DatiRitenuta
            // Withholdings and pension fund data are read from DatiGeneraliDocumento, while
            // payments come directly from the body.
            doc.Ritenute = ConvertiDatiRitenuta(datiGenerali.DatiGeneraliDocumento.DatiRitenuta);
            #endregion

            #region DatiCassaPrevidenziale
            doc.CassePrevidenziali = ConvertiDatiCassaPrevidenziale(datiGenerali.DatiGeneraliDocumento.DatiCassaPrevidenziale);
            #endregion

            #region DettaglioLinee
            // A null DettaglioLinee array reaches ConvertiDettaglioLinee as null and comes back as
            // an empty Righe array.
            doc.Righe = ConvertiDettaglioLinee(fattura.FatturaElettronicaBody[0].DatiBeniServizi?.DettaglioLinee);
            #endregion

            return doc;
        }

        /// <summary>
        /// Turns each detail line into a DatiLinea, keeping input order. A null array returns an
        /// empty array, and null entries are skipped, so Righe can be shorter than the source.
        /// Optional XML values go through their *Specified flag: absent numbers become 0 and absent
        /// dates or codes become "". This means an absent Quantita reads the same as an explicit
        /// quantity of zero.
        /// </summary>
        private static DatiLinea[] ConvertiDettaglioLinee(DettaglioLineeType[] dettaglioLinee)
        {
            List<DatiLinea> righe = new List<DatiLinea>();

            // Returning an empty array instead of null lets the caller assign the result without a
            // null check.
            if (dettaglioLinee == null)
            {
                return righe.ToArray();
            }

            foreach (DettaglioLineeType linea in dettaglioLinee)
            {
                if (linea == null)
                {
                    continue;
                }

                // Converted once, so the full CodiciArticolo list and the flat first-code fields
                // below come from the same array.
                var codiciArticolo = ConvertiCodiciArticolo(linea.CodiceArticolo);

                // CodiceArticoloTipo and CodiceArticoloValore repeat only the first article code,
                // or "" when there is none. Dates are written as yyyy-MM-dd text. Enum values such
                // as TipoCessionePrestazione and Ritenuta become their member names. Natura goes
                // through CodiceNatura, so N21 is stored as "N2.1". PrezzoUnitario, PrezzoTotale
                // and AliquotaIVA are cast without a presence check.
                righe.Add(new DatiLinea
                {
                    NumeroLinea = linea.NumeroLinea,
                    TipoCessionePrestazione = linea.TipoCessionePrestazioneSpecified ? linea.TipoCessionePrestazione.ToString() : "",
                    CodiciArticolo = codiciArticolo,
                    CodiceArticoloTipo = codiciArticolo.Length > 0 ? codiciArticolo[0].CodiceTipo : "",
                    CodiceArticoloValore = codiciArticolo.Length > 0 ? codiciArticolo[0].CodiceValore : "",
                    Descrizione = linea.Descrizione,
                    Quantita = linea.QuantitaSpecified ? (double)linea.Quantita : 0,
                    UnitaMisura = linea.UnitaMisura,
                    DataInizioPeriodo = linea.DataInizioPeriodoSpecified ? linea.DataInizioPeriodo.ToString("yyyy-MM-dd") : "",
                    DataFinePeriodo = linea.DataFinePeriodoSpecified ? linea.DataFinePeriodo.ToString("yyyy-MM-dd") : "",
                    PrezzoUnitario = (double)linea.PrezzoUnitario,
                    ScontiMaggiorazioni = ConvertiScontiMaggiorazioni(linea.ScontoMaggiorazione),
                    PrezzoTotale = (double)linea.PrezzoTotale,
                    AliquotaIVA = (double)linea.AliquotaIVA,
                    Ritenuta = linea.RitenutaSpecified ? linea.Ritenuta.ToString() : "",
                    Natura = linea.NaturaSpecified ? CodiceNatura(linea.Natura) : "",
                    RiferimentoAmministrazione = linea.RiferimentoAmministrazione,
                    AltriDatiGestionali = ConvertiAltriDatiGestionali(linea.AltriDatiGestionali)
                });
            }
            return righe.ToArray();
        }

        /// <summary>
        /// Copies CodiceTipo and CodiceValore pairs in order. A null array gives an empty array and
        /// null entries are skipped, so index 0 of the result is the first non-null code in the
        /// source.
        /// </summary>
        private static DatiCodiceArticolo[] ConvertiCodiciArticolo(CodiceArticoloType[] codiciArticolo)
        {
            List<DatiCodiceArticolo> codici = new List<DatiCodiceArticolo>();

            if (codiciArticolo == null)
            {
                return codici.ToArray();
            }

            foreach (CodiceArticoloType articolo in codiciArticolo)
            {
                if (articolo == null)
                {
                    continue;
                }

                codici.Add(new DatiCodiceArticolo
                {
                    CodiceTipo = articolo.CodiceTipo,
                    CodiceValore = articolo.CodiceValore
                });
            }
            return codici.ToArray();
        }

        /// <summary>
        /// Maps discount and surcharge entries. Tipo becomes the enum member name, and a missing
        /// Percentuale or Importo becomes 0, so an absent value cannot be told apart from an
        /// explicit zero. Null array and null entries are handled as in the other helpers.
        /// </summary>
        private static DatiScontoMaggiorazione[] ConvertiScontiMaggiorazioni(ScontoMaggiorazioneType[] scontiMaggiorazioni)
        {
            List<DatiScontoMaggiorazione> sconti = new List<DatiScontoMaggiorazione>();

            if (scontiMaggiorazioni == null)
            {
                return sconti.ToArray();
            }

            foreach (ScontoMaggiorazioneType smg in scontiMaggiorazioni)
            {
                if (smg == null)
                {
                    continue;
                }

                sconti.Add(new DatiScontoMaggiorazione
                {
                    Tipo = smg.Tipo.ToString(),
                    Percentuale = smg.PercentualeSpecified ? (double)smg.Percentuale : 0,
                    Importo = smg.ImportoSpecified ? (double)smg.Importo : 0
                });
            }
            return sconti.ToArray();
        }

        /// <summary>
        /// Copies AltriDatiGestionali blocks in order. RiferimentoNumero defaults to 0 and
        /// RiferimentoData to "" when absent, and a present date is formatted as yyyy-MM-dd.
        /// TipoDato and RiferimentoTesto are copied as they are, including null.
        /// </summary>
        private static DatiAltriDatiGestionali[] ConvertiAltriDatiGestionali(AltriDatiGestionaliType[] altriDatiGestionali)
        {
            List<DatiAltriDatiGestionali> altriDati = new List<DatiAltriDatiGestionali>();

            if (altriDatiGestionali == null)
            {
                return altriDati.ToArray();
            }

            foreach (AltriDatiGestionaliType dato in altriDatiGestionali)
            {
                if (dato == null)
                {
                    continue;
                }

                altriDati.Add(new DatiAltriDatiGestionali
                {
                    TipoDato = dato.TipoDato,
                    RiferimentoTesto = dato.RiferimentoTesto,
                    RiferimentoNumero = dato.RiferimentoNumeroSpecified ? (double)dato.RiferimentoNumero : 0,
                    RiferimentoData = dato.RiferimentoDataSpecified ? dato.RiferimentoData.ToString("yyyy-MM-dd") : ""
                });
            }
            return altriDati.ToArray();
        }

        /// <summary>
        /// Maps each withholding block. TipoRitenuta and CausalePagamento become enum member names,
        /// and both amounts are cast to double without presence checks. A null array gives an empty
        /// array, and null entries are skipped.
        /// </summary>
        private static DatiRitenuta[] ConvertiDatiRitenuta(DatiRitenutaType[] datiRitenuta)
        {
            List<DatiRitenuta> ritenute = new List<DatiRitenuta>();

            if (datiRitenuta == null)
            {
                return ritenute.ToArray();
            }

            foreach (DatiRitenutaType r in datiRitenuta)
            {
                if (r == null)
                {
                    continue;
                }

                ritenute.Add(new DatiRitenuta
                {
                    TipoRitenuta = r.TipoRitenuta.ToString(),
                    ImportoRitenuta = (double)r.ImportoRitenuta,
                    AliquotaRitenuta = (double)r.AliquotaRitenuta,
                    CausalePagamento = r.CausalePagamento.ToString()
                });
            }
            return ritenute.ToArray();
        }

        /// <summary>
        /// Maps pension fund blocks. ImponibileCassa is 0 and Ritenuta is "" when absent. Natura
        /// uses CodiceNatura's short code rather than the long label used in Calce.
        /// </summary>
        private static DatiCassaPrevidenziale[] ConvertiDatiCassaPrevidenziale(DatiCassaPrevidenzialeType[] datiCassaPrevidenziale)
        {
            List<DatiCassaPrevidenziale> casse = new List<DatiCassaPrevidenziale>();

            if (datiCassaPrevidenziale == null)
            {
                return casse.ToArray();
            }

            foreach (DatiCassaPrevidenzialeType dati in datiCassaPrevidenziale)
            {
                if (dati == null)
                {
                    continue;
                }

                casse.Add(new DatiCassaPrevidenziale
                {
                    TipoCassa = dati.TipoCassa.ToString(),
                    AlCassa = (double)dati.AlCassa,
                    ImportoContributoCassa = (double)dati.ImportoContributoCassa,
                    ImponibileCassa = dati.ImponibileCassaSpecified ? (double)dati.ImponibileCassa : 0,
                    AliquotaIVA = (double)dati.AliquotaIVA,
                    Ritenuta = dati.RitenutaSpecified ? dati.Ritenuta.ToString() : "",
                    Natura = dati.NaturaSpecified ? CodiceNatura(dati.Natura) : "",
                    RiferimentoAmministrazione = dati.RiferimentoAmministrazione
                });
            }
            return casse.ToArray();
        }

        /// <summary>
        /// Flattens the two-level payment structure: each DettaglioPagamento becomes one
        /// DatiPagamento that repeats its parent's CondizioniPagamento. For example, a TP01 block
        /// with three instalments produces three entries, each with CondizioniPagamento "TP01" and
        /// description "Pagamento a rate". Two blocks with two details each give four entries,
        /// grouped by parent in order.
        /// </summary>
        private static DatiPagamento[] ConvertiDatiPagamento(DatiPagamentoType[] datiPagamento)
        {
            List<DatiPagamento> pagamenti = new List<DatiPagamento>();

            if (datiPagamento == null)
            {
                return pagamenti.ToArray();
            }

            foreach (DatiPagamentoType dtPag in datiPagamento)
            {
                // Skips both a null block and a block with no details, so a block carrying only
                // CondizioniPagamento contributes no entry at all.
                if (dtPag?.DettaglioPagamento == null)
                {
                    continue;
                }

                foreach (DettaglioPagamentoType dt in dtPag.DettaglioPagamento)
                {
                    if (dt == null)
                    {
                        continue;
                    }

                    // Each code is stored both as its member name and as a description. Optional
                    // dates become yyyy-MM-dd or "", and optional amounts become 0.
                    // GiorniTerminiPagamento is copied without a presence check.
                    DatiPagamento pagamento = new DatiPagamento
                    {
                        CondizioniPagamento = dtPag.CondizioniPagamento.ToString(),
                        CondizioniPagamentoDescrizione = DescrizioneCondizioniPagamento(dtPag.CondizioniPagamento),
                        Beneficiario = dt.Beneficiario,
                        ModalitaPagamento = dt.ModalitaPagamento.ToString(),
                        ModalitaPagamentoDescrizione = DescrizioneModalitaPagamento(dt.ModalitaPagamento),
                        DataRiferimentoTerminiPagamento = dt.DataRiferimentoTerminiPagamentoSpecified ? dt.DataRiferimentoTerminiPagamento.ToString("yyyy-MM-dd") : "",
                        GiorniTerminiPagamento = dt.GiorniTerminiPagamento,
                        DataScadenzaPagamento = dt.DataScadenzaPagamentoSpecified ? dt.DataScadenzaPagamento.ToString("yyyy-MM-dd") : "",
                        ImportoPagamento = (double)dt.ImportoPagamento,
                        CodUfficioPostale = dt.CodUfficioPostale,
                        CognomeQuietanzante = dt.CognomeQuietanzante,
                        NomeQuietanzante = dt.NomeQuietanzante,
                        CFQuietanzante = dt.CFQuietanzante,
                        TitoloQuietanzante = dt.TitoloQuietanzante,
                        IstitutoFinanziario = dt.IstitutoFinanziario,
                        IBAN = dt.IBAN,
                        ABI = dt.ABI,
                        CAB = dt.CAB,
                        BIC = dt.BIC,
                        ScontoPagamentoAnticipato = dt.ScontoPagamentoAnticipatoSpecified ? (double)dt.ScontoPagamentoAnticipato : 0,
                        DataLimitePagamentoAnticipato = dt.DataLimitePagamentoAnticipatoSpecified ? dt.DataLimitePagamentoAnticipato.ToString("yyyy-MM-dd") : "",
                        PenalitaPagamentiRitardati = dt.PenalitaPagamentiRitardatiSpecified ? (double)dt.PenalitaPagamentiRitardati : 0,
                        DataDecorrenzaPenale = dt.DataDecorrenzaPenaleSpecified ? dt.DataDecorrenzaPenale.ToString("yyyy-MM-dd") : "",
                        CodicePagamento = dt.CodicePagamento,
                    };
                    pagamenti.Add(pagamento);
                }
            }
            return pagamenti.ToArray();
        }

        /// <summary>
        /// Describes TP01 to TP03. Any other value returns "", while the caller still stores its
        /// member name in CondizioniPagamento.
        /// </summary>
        private static string DescrizioneCondizioniPagamento(CondizioniPagamentoType condizioniPagamento)
        {
            switch (condizioniPagamento)
            {
                case CondizioniPagamentoType.TP01: return "Pagamento a rate";
                case CondizioniPagamentoType.TP02: return "Pagamento completo";
                case CondizioniPagamentoType.TP03: return "Anticipo";
            }
            return "";
        }

        /// <summary>
        /// Describes MP01 to MP23. An unlisted value returns "", so ModalitaPagamentoDescrizione is
        /// empty while ModalitaPagamento still holds the member name.
        /// </summary>
        private static string DescrizioneModalitaPagamento(ModalitaPagamentoType modalitaPagamento)
        {
            switch (modalitaPagamento)
            {
                case ModalitaPagamentoType.MP01: return "Contanti";
                case ModalitaPagamentoType.MP02: return "Assegno";
                case ModalitaPagamentoType.MP03: return "Assegno circolare";
                case ModalitaPagamentoType.MP04: return "Contanti presso Tesoreria";
                case ModalitaPagamentoType.MP05: return "Bonifico";
                case ModalitaPagamentoType.MP06: return "Vaglia cambiario";
                case ModalitaPagamentoType.MP07: return "Bollettino bancario";
                case ModalitaPagamentoType.MP08: return "Carta di pagamento";
                case ModalitaPagamentoType.MP09: return "RID";
                case ModalitaPagamentoType.MP10: return "RID utenze";
                case ModalitaPagamentoType.MP11: return "RID veloce";
                case ModalitaPagamentoType.MP12: return "RIBA";
                case ModalitaPagamentoType.MP13: return "MAV";
                case ModalitaPagamentoType.MP14: return "Quietanza erario";
                case ModalitaPagamentoType.MP15: return "Giroconto su conti di contabilita speciale";
                case ModalitaPagamentoType.MP16: return "Domiciliazione bancaria";
                case ModalitaPagamentoType.MP17: return "Domiciliazione postale";
                case ModalitaPagamentoType.MP18: return "Bollettino di c/c postale";
                case ModalitaPagamentoType.MP19: return "SEPA Direct Debit";
                case ModalitaPagamentoType.MP20: return "SEPA Direct Debit CORE";
                case ModalitaPagamentoType.MP21: return "SEPA Direct Debit B2B";
                case ModalitaPagamentoType.MP22: return "Trattenuta su somme gia riscosse";
                case ModalitaPagamentoType.MP23: return "PagoPA";
            }
            return "";
        }

        /// <summary>
        /// Returns the short Natura code. Subcodes need explicit cases because their member names
        /// drop the dot, and N21 must become "N2.1". Every other member falls through to ToString,
        /// so N1 gives "N1" and N7 gives "N7".
        /// </summary>
        private static string CodiceNatura(NaturaType natura)
        {
            switch (natura)
            {
                case NaturaType.N21:
                    return "N2.1";
                case NaturaType.N22:
                    return "N2.2";
                case NaturaType.N31:
                    return "N3.1";
                case NaturaType.N32:
                    return "N3.2";
                case NaturaType.N33:
                    return "N3.3";
                case NaturaType.N34:
                    return "N3.4";
                case NaturaType.N35:
                    return "N3.5";
                case NaturaType.N36:
                    return "N3.6";
                case NaturaType.N61:
                    return "N6.1";
                case NaturaType.N62:
                    return "N6.2";
                case NaturaType.N63:
                    return "N6.3";
                case NaturaType.N64:
                    return "N6.4";
                case NaturaType.N65:
                    return "N6.5";
                case NaturaType.N66:
                    return "N6.6";
                case NaturaType.N67:
                    return "N6.7";
                case NaturaType.N68:
                    return "N6.8";
                case NaturaType.N69:
                    return "N6.9";
            }
            // Reached for members whose name already equals the code text, such as N1, N2 or N6.
            return natura.ToString();
        }

        /// <summary>
        /// Overload for the Semplificata schema, internal so it is callable only inside this
        /// assembly. It fills the same DatiDocumento shape but sets Pagamenti, Ritenute,
        /// CassePrevidenziali and Righe to empty arrays. Arrotondamento, ImportoTotaleDocumento and
        /// TD stay at their defaults of 0, 0 and null. Only FatturaElettronicaBody[0] is read.
        /// </summary>
        internal static DatiDocumento ConvertiDatiFattura(FatturaElettronica.FatturaPA.Semplificata.FatturaElettronicaType fattura, int idFattura, long idSDI, DateTime dataRicezione)
        {
            #region Cedente Prestatore (Trasmittente)
            // Here the supplier's identity and name fields sit directly on CedentePrestatore, and
            // Titolo, CodEORI and contacts are not read. Sede and Items are dereferenced without
            // ?. and must be present.
            Semplificata.CedentePrestatoreType cedentePrestatore = fattura.FatturaElettronicaHeader.CedentePrestatore;
            DatiFornitore fornitore = new DatiFornitore
            {
                CodNazione = cedentePrestatore.IdFiscaleIVA?.IdPaese,
                PartitaIVA = cedentePrestatore.IdFiscaleIVA?.IdCodice,
                CodiceFiscale = cedentePrestatore.CodiceFiscale,
                Indirizzo = cedentePrestatore.Sede.Indirizzo,
                NumeroCivico = cedentePrestatore.Sede.NumeroCivico,
                CAP = cedentePrestatore.Sede.CAP,
                Comune = cedentePrestatore.Sede.Comune,
                Provincia = cedentePrestatore.Sede.Provincia,
            };
            // Same Items/ItemsElementName decoding as the ordinary overload, using the
            // Semplificata choice enum.
            for (int i = 0; i < cedentePrestatore.Items.Length; i++)
            {
                switch (cedentePrestatore.ItemsElementName[i])
                {
                    case Semplificata.ItemsChoiceType3.Cognome:
                        fornitore.Cognome = cedentePrestatore.Items[i];
                        break;
                    case Semplificata.ItemsChoiceType3.Denominazione:
                        fornitore.Denominazione = cedentePrestatore.Items[i];
                        break;
                    case Semplificata.ItemsChoiceType3.Nome:
                        fornitore.Nome = cedentePrestatore.Items[i];
                        break;
                }
            }
            #endregion

            #region Cessionario Committente
            // IdentificativiFiscali must be present. AltriDatiIdentificativi and its Sede are
            // optional, and when either is missing the address fields stay null.
            Semplificata.CessionarioCommittenteType cessionarioCommittente = fattura.FatturaElettronicaHeader.CessionarioCommittente;
            DatiCliente cliente = new DatiCliente
            {
                CodNazione = cessionarioCommittente.IdentificativiFiscali.IdFiscaleIVA?.IdPaese,
                PartitaIVA = cessionarioCommittente.IdentificativiFiscali.IdFiscaleIVA?.IdCodice,
                CodiceFiscale = cessionarioCommittente.IdentificativiFiscali.CodiceFiscale,
                Indirizzo = cessionarioCommittente.AltriDatiIdentificativi?.Sede?.Indirizzo,
                NumeroCivico = cessionarioCommittente.AltriDatiIdentificativi?.Sede?.NumeroCivico,
                CAP = cessionarioCommittente.AltriDatiIdentificativi?.Sede?.CAP,
                Comune = cessionarioCommittente.AltriDatiIdentificativi?.Sede?.Comune,
                Provincia = cessionarioCommittente.AltriDatiIdentificativi?.Sede?.Provincia
            };

            // When AltriDatiIdentificativi is null, the ?. makes the bound a null int?. Comparing
            // i with null is false, so the loop never runs and the customer gets no name fields.
            // Otherwise the choice arrays are decoded as above with ItemsChoiceType5.
            for (int i = 0; i < cessionarioCommittente.AltriDatiIdentificativi?.Items.Length; i++)
            {
                switch (cessionarioCommittente.AltriDatiIdentificativi.ItemsElementName[i])
                {
                    case Semplificata.ItemsChoiceType5.Cognome:
                        cliente.Cognome = cessionarioCommittente.AltriDatiIdentificativi.Items[i];
                        break;
                    case Semplificata.ItemsChoiceType5.Denominazione:
                        cliente.Denominazione = cessionarioCommittente.AltriDatiIdentificativi.Items[i];
                        break;
                    case Semplificata.ItemsChoiceType5.Nome:
                        cliente.Nome = cessionarioCommittente.AltriDatiIdentificativi.Items[i];
                        break;
                }
            }
            #endregion

            #region DatiGenerali
            // Only the first body is read, as in the ordinary overload.
            Semplificata.DatiGeneraliType datiGenerali = fattura.FatturaElettronicaBody[0].DatiGenerali;
            DatiDocumento doc = new DatiDocumento
            {
                IdFattura = idFattura,
                IdSDI = idSDI.ToString(),
                Divisa = datiGenerali.DatiGeneraliDocumento.Divisa,
                Data = datiGenerali.DatiGeneraliDocumento.Data,
                Numero = datiGenerali.DatiGeneraliDocumento.Numero,
                DataRicezione = dataRicezione,
                Fornitore = fornitore,
                Cliente = cliente
            };
            // TD07, TD08 and TD09 map to Fattura, Nota di Credito and Nota di Debito, and any
            // other value is labelled Fattura. TD is not set in this overload.
            switch (datiGenerali.DatiGeneraliDocumento.TipoDocumento)
            {
                case Semplificata.TipoDocumentoType.TD07:
                    doc.TipoDocumento = "Fattura";
                    break;
                case Semplificata.TipoDocumentoType.TD08:
                    doc.TipoDocumento = "Nota di Credito";
                    break;
                case Semplificata.TipoDocumentoType.TD09:
                    doc.TipoDocumento = "Nota di Debito";
                    break;
                default:
                    doc.TipoDocumento = "Fattura";
                    break;
            }
            #endregion

            #region DatiRiepilogo
            List<DatiCalce> calce = new List<DatiCalce>();
            // Each DatiBeniServizi entry becomes one summary row. The code treats Importo as
            // tax-inclusive and derives the taxable amount by subtraction: Importo 122 with
            // Imposta 22 gives ImponibileImporto 100. Arrotondamento and EsigibilitaIVA are not
            // set. DatiIVA must be present on every entry.
            foreach (Semplificata.DatiBeniServiziType riepilogo in fattura.FatturaElettronicaBody[0].DatiBeniServizi)
            {
                DatiCalce riga = new DatiCalce
                {
                    AliquotaIva = (double)riepilogo.DatiIVA.Aliquota,
                    ImponibileImporto = (double)(riepilogo.Importo - riepilogo.DatiIVA.Imposta),
                    Imposta = (double)riepilogo.DatiIVA.Imposta,
                    RiferimentoNormativo = riepilogo.RiferimentoNormativo
                };
                // Labels match those of the ordinary overload, but only N1 to N5 and their
                // subcodes have cases. Other members, or an absent Natura, leave the default.
                if (riepilogo.NaturaSpecified)
                {
                    switch (riepilogo.Natura)
                    {
                        case Semplificata.NaturaType.N1:
                            riga.Natura = "N1 - Escluse ex art. 15";
                            break;
                        case Semplificata.NaturaType.N2:
                            riga.Natura = "N2 - Non soggette";
                            break;
                        case Semplificata.NaturaType.N21:
                            riga.Natura = "N2.1 - Non soggette ad IVA ai sensi degli artt. da 7 a 7-septies del DPR 633/72";
                            break;
                        case Semplificata.NaturaType.N22:
                            riga.Natura = "N2.2 - Non soggette - altri casi";
                            break;
                        case Semplificata.NaturaType.N3:
                            riga.Natura = "N3 - Non imponibili";
                            break;
                        case Semplificata.NaturaType.N31:
                            riga.Natura = "N3.1 - Non Imponibili - esportazioni";
                            break;
                        case Semplificata.NaturaType.N32:
                            riga.Natura = "N3.2 - Non Imponibili - cessioni intracomunitarie";
                            break;
                        case Semplificata.NaturaType.N33:
                            riga.Natura = "N3.3 - Non Imponibili - cessioni verso San Marino";
                            break;
                        case Semplificata.NaturaType.N34:
                            riga.Natura = "N3.4 - Non Imponibili - operazioni assimilate alle cessioni all'esportazione";
                            break;
                        case Semplificata.NaturaType.N35:
                            riga.Natura = "N3.5 - Non Imponibili - a seguito di dichiarazioni d'intento";
                            break;
                        case Semplificata.NaturaType.N36:
                            riga.Natura = "N3.6 - Non Imponibili - altre operazioni che non concorrono alla formazione del plafond";
                            break;
                        case Semplificata.NaturaType.N4:
                            riga.Natura = "N4 - Esenti";
                            break;
                        case Semplificata.NaturaType.N5:
                            riga.Natura = "N5 - Regime del margine / IVA non esposta in fattura";
                            break;
                    }
                }

                calce.Add(riga);
            }
            doc.Calce = calce.ToArray();
            #endregion

            #region DatiPagamento
            // Empty arrays rather than null, matching the ordinary overload's result so consumers
            // can iterate every collection without null checks.
            doc.Pagamenti = new DatiPagamento[0];
            #endregion

            #region DatiRitenuta
            doc.Ritenute = new DatiRitenuta[0];
            #endregion

            #region DatiCassaPrevidenziale
            doc.CassePrevidenziali = new DatiCassaPrevidenziale[0];
            #endregion

            #region DettaglioLinee
            doc.Righe = new DatiLinea[0];
            #endregion

            return doc;
        }
    }

}
