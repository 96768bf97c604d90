/*
 * Stores received electronic invoices from two intermediaries in table T2_FattureElettroniche,
 * archives their XML under a year and two-digit month folder beneath the credentials' archive
 * path, and reads them back. Connessione opens a SQL Server or OLE DB connection from the
 * credentials, and every database method here disposes it with using. The WebTec path writes
 * Intermediario 1 and the FatturaPerTutti path writes Intermediario 2; the search and update
 * methods pick rows by that same code. LeggiFileXML rebuilds the folder from DataRicezione to load
 * the file, so the folder scheme and stored file name must match between the writers and the
 * readers.
 */
using Dapper;
using Welsavio.FatturaElettronica;
using Welsavio.FatturaElettronica.FatturaPerTutti;
using Welsavio.FatturaElettronica.WebTec;
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace Welsavio.FatturaElettronica.Database
{
    internal class GestioneDatabase
    {
        public GestioneDatabase()
        {
        }

        /// <summary>
        /// Returns a connection that is already open: SqlConnection when TipoDB is Sql,
        /// OleDbConnection for any other value, both built from StringaConnessione. The caller owns
        /// it and must dispose it, as each caller here does with using. A bad connection string or
        /// an unreachable server makes Open throw here.
        /// </summary>
        public static IDbConnection Connessione(CredenzialiServizio credenziali)
        {
            if (credenziali.TipoDB == WebTecTipoDB.Sql)
            {
                SqlConnection sqlConn = new SqlConnection(credenziali.StringaConnessione);
                sqlConn.Open();
                return sqlConn;
            }

            else
            {
                OleDbConnection oleDbConn = new OleDbConnection(credenziali.StringaConnessione);
                oleDbConn.Open();
                return oleDbConn;
            }
        }

        /// <summary>
        /// Intermediario 1, TipoFattura 1. A failure on one invoice, whether download, file write
        /// or insert, is logged and the loop moves on; the result is false when any invoice was
        /// not stored.
        /// </summary>
        public static bool ImportaPassiveDaIntermediarioPADigitale(CredenzialiServizio Credenziali, WebTecFAEPassivaSearchResult apiResult, string StringaConnessione)
        {
            bool esito = true;
            using (IDbConnection conn = GestioneDatabase.Connessione(Credenziali))
            {
                foreach (var result in apiResult.result.seq_FATTURE)
                {
                    // Removing the .p7m suffix, matched case-insensitively, before the download
                    // means the archived file and the stored NomeFileXml use the bare XML name:
                    // A.xml.p7m becomes A.xml. The change is made on the result object itself.
                    if (result.Nomefile.ToLower().EndsWith(".p7m"))
                        result.Nomefile = result.Nomefile.Substring(0, result.Nomefile.Length - 4);

                    try
                    {
                        // The file is written before the insert, so a failed insert leaves an
                        // archived file with no row. A repeated run writes a numbered copy rather
                        // than overwriting the file.
                        string nomeFileRiscaricato = ImportaXMLdaPADigitale(Credenziali, result);

                        var fatt = new
                        {
                            Intermediario = 1,
                            TipoFattura = 1,
                            idIntermediario = result.IdFattura,
                            idSDI = result.IdSDI,
                            RagioneSociale = result.CedenteAnagrafica,
                            CodiceFiscale = result.CedenteCodiceFiscale,
                            DataDocumento = result.FatturaData,
                            ImportoFattura = result.FatturaImporto,
                            NDocumento = result.FatturaNumero,
                            DataOraInvioRicezione = result.RicezioneData + result.RicezioneOra,
                            NomeFileXml = nomeFileRiscaricato,
                            CodiceStato = result.CodiceStatoGestionale
                        };
                        // Query runs the INSERT through Dapper and its empty result is discarded.
                        // Parameters bind by the anonymous object's property names, so
                        // @CodiceStato fills the CodiceStatoGestionale column.
                        conn.Query("INSERT INTO T2_FattureElettroniche ( " +
                                    "Intermediario, TipoFattura, idIntermediario, idSDI,  RagioneSociale, CodiceFiscale, DataDocumento, ImportoFattura, " +
                                    "NDocumento, DataOraInvioRicezione, NomeFileXml, CodiceStatoGestionale) " +
                                    "VALUES (@Intermediario, @TipoFattura, @idIntermediario, @idSDI, @RagioneSociale, @CodiceFiscale, " +
                                    "@DataDocumento, @ImportoFattura, @NDocumento, @DataOraInvioRicezione, @NomeFileXml, @CodiceStato)", fatt);

                    }
                    catch (Exception e)
                    {
                        Utility.LogEccezione(nameof(ImportaPassiveDaIntermediarioPADigitale), e);
                        esito = false;
                    }
                }


            }
            return esito;
        }

        /// <summary>
        /// Downloads one invoice's XML by IdFattura, writes it to archive\year\MM and returns the
        /// file name actually used so the caller can store it. RicezioneData must have a value,
        /// because .Value throws otherwise; the importing loop catches and logs that exception.
        /// </summary>
        public static string ImportaXMLdaPADigitale(CredenzialiServizio Credenziali, WebTecFAEPassivaSearchResult.InvoiceData r)
        {
            var service = new WebTecServiceProxy(Credenziali.WebTecHostUrl, Credenziali.WebTecRoot, Credenziali.WebTecDbName);
            string xmlFile = service.OttieniXmlFattura(Credenziali.Utente, Credenziali.Password, r.IdFattura);
            // The month is zero-padded to two digits, so month 3 gives folder 03, which is the
            // same folder LeggiFileXML looks in.
            string month = r.RicezioneData.Value.Month.ToString();
            if (month.Length == 1)
                month = "0" + month;

            string percorso = Path.Combine(Credenziali.PercorsoArchiviazioneXML, r.RicezioneData.Value.Year.ToString(), month);
            if (!Directory.Exists(percorso))
                Directory.CreateDirectory(percorso);

            int num = 1;

            string nomeOriginale = Path.GetFileName(r.Nomefile);
            string nomeFile = nomeOriginale;
            // On a name clash the last four characters are cut, and _1, _2 and so on are tried
            // with a .xml ending until a free name is found: fattura.xml becomes fattura_1.xml,
            // then fattura_2.xml.
            if (File.Exists(Path.Combine(percorso, nomeFile)))
            {
                while (File.Exists(Path.Combine(percorso, nomeFile)))
                {
                    nomeFile = nomeOriginale.Substring(0, nomeOriginale.Length - 4) + "_" + num.ToString() + ".xml";
                    num++;
                }
            }

            // WriteAllText writes the string as UTF-8 without a byte-order mark. The name was just
            // checked as free, so no existing file is replaced.
            File.WriteAllText(Path.Combine(percorso, nomeFile), xmlFile);

            return nomeFile;
        }

        /// <summary>
        /// Archives the XML the same way as ImportaXMLdaPADigitale, but from an id, name and
        /// receipt date passed in, so an invoice can be downloaded again. Here the .p7m suffix is
        /// removed inside the method instead of by the caller.
        /// </summary>
        public static string SalvaXmlDaId(CredenzialiServizio credenziali, int idFattura, string nomeFileOriginale, DateTime dataRicezione)
        {
            // inizializza richiesta
            var service = new WebTecServiceProxy(credenziali.WebTecHostUrl, credenziali.WebTecRoot, credenziali.WebTecDbName);

            // recupera il contenuto del file
            string xmlFile = service.OttieniXmlFattura(credenziali.Utente, credenziali.Password, idFattura);
            string month = dataRicezione.Month.ToString("00");

            // genera percorso complessivo
            string percorso = Path.Combine(credenziali.PercorsoArchiviazioneXML, dataRicezione.Year.ToString(), month);

            // verifica se c'è il percorso, altrimenti lo crea
            if (!Directory.Exists(percorso))
                Directory.CreateDirectory(percorso);

            // rimuove estensione 
            string nomeFile = Path.GetFileName(nomeFileOriginale);
            if (nomeFile.ToLower().EndsWith(".p7m"))
                nomeFile = nomeFile.Substring(0, nomeFile.Length - 4);

            int num = 1;
            // Numbered names start from the name without its last extension. For example,
            // A.xml.p7m becomes A.xml with base A, and clashes then try A_1.xml and A_2.xml.
            string filenameBase = Path.GetFileNameWithoutExtension(nomeFile);

            // finché il file esiste
            while (File.Exists(Path.Combine(percorso, nomeFile)))
            {
                // genera un nuovo nome provando di volta in volta nuove combinazioni
                nomeFile = filenameBase + "_" + num.ToString() + ".xml";
                num++;
            }

            File.WriteAllText(Path.Combine(percorso, nomeFile), xmlFile);

            return nomeFile;

        }
        /// <summary>
        /// Inserts each document, which already carries its XML content, and then writes that XML
        /// to the archive. The return value is the number before the first '/' of the last
        /// document's Numero, e.g. 125 for 125/X, or 0 when the list is empty.
        /// </summary>
        public static int ImportaPassiveDaFatturePerTutti(FatturaPerTuttiServiceProxy.FxTuttiSearchResult apiResult, CredenzialiServizio credenziali)
        {
            var maxId = 0;
            using (IDbConnection conn = GestioneDatabase.Connessione(credenziali))
            {
                foreach (var r in apiResult.Documento)
                {
                    // numeroT[0] is both the stored IdIntermediario and, through int.Parse, the
                    // returned id. A Numero whose first part is not an integer therefore throws
                    // after that document's row is inserted.
                    string[] numeroT = r.Numero.Split('/');
                    r.nomeFileXml = Path.GetFileName(r.nomeFileXml);
                    if (r.nomeFileXml.ToLower().EndsWith(".p7m"))
                        r.nomeFileXml = r.nomeFileXml.Substring(0, r.nomeFileXml.Length - 4);

                    // ParseExact accepts only yyyy-MM-dd; any other shape throws FormatException.
                    // With no try block the loop then stops, leaving earlier documents inserted
                    // and archived.
                    var fatt = new
                    {
                        Intermediario = 2,
                        TipoFattura = 1,
                        RagioneSociale = r.Soggetto,
                        CodiceFiscale = r.PartitaIva,
                        DataDocumento = DateTime.ParseExact(r.DataDocumento, "yyyy-MM-dd", null).Date, // 2017-11-18
                        ImportoFattura = Convert.ToDouble(r.Importo),
                        NDocumento = r.NumeroDocumento,
                        TipoDocumento = r.Tipo,
                        DataOraInvioRicezione = DateTime.ParseExact(r.Data, "yyyy-MM-dd", null).Date,
                        CodiceStatoGestionale = StatoGestionale.DaGestire,
                        IdIntermediario = numeroT[0],
                        nomeFileXml = r.nomeFileXml
                    };
                    conn.Query("INSERT INTO T2_FattureElettroniche ( " +
                                    "Intermediario, TipoFattura, RagioneSociale, CodiceFiscale, DataDocumento, ImportoFattura, NDocumento, " +
                                    "TipoDocumento, DataOraInvioRicezione, CodiceStatoGestionale, IdIntermediario, nomeFileXml) " +
                                    "VALUES (@Intermediario, @TipoFattura, @RagioneSociale, @CodiceFiscale, " +
                                    "@DataDocumento, @ImportoFattura, @NDocumento, @TipoDocumento, @DataOraInvioRicezione, @CodiceStatoGestionale, @IdIntermediario, @nomeFileXml)", fatt);

                    // IMPORTIAMO XML
                    string percorso = Path.Combine(credenziali.PercorsoArchiviazioneXML, r.Data.Substring(0, 4), r.Data.Substring(5, 2));
                    // The folder comes from characters 0–3 and 5–6 of Data, so a yyyy-MM-dd value
                    // gives archive\yyyy\MM, the same scheme LeggiFileXML rebuilds from
                    // DataRicezione.
                    if (!Directory.Exists(percorso))
                        Directory.CreateDirectory(percorso);

                    // There is no clash check on this path, so a file with the same name in that
                    // folder is overwritten.
                    System.IO.File.WriteAllText(Path.Combine(percorso, r.nomeFileXml), r.fileXml);

                    maxId = int.Parse(numeroT[0]);


                }
            }
            return maxId;
        }

        /// <summary>
        /// Builds a SELECT for received invoices (TipoFattura 1) by appending one AND clause per
        /// supplied filter; a null filter adds nothing. Every parameter is passed each time, and
        /// only those named in the SQL text are used.
        /// </summary>
        public static RisultatoRicerca RicercaFatturePassiveinDatabase(CredenzialiServizio credenziali,
                DateTime? daDataRicezione = null, DateTime? aDataRicezione = null, string cfPivaFornitore = null, string nomeFornitore = null, DateTime? daDataFattura = null, DateTime? aDataFattura = null, DateTime? dataFattura = null, StatoGestionale? statoGestionale = null)
        {
            using (IDbConnection conn = GestioneDatabase.Connessione(credenziali))
            {
                string stato = "";
                string cedenteStr = "";

                // 0: SQLServer, 1: Access

                string query = "";
                // On SQL Server, CONVERT splits the stored timestamp into DataRicezione and
                // OraRicezione. The Access branch uses DateValue and returns no OraRicezione
                // column.
                if (credenziali.TipoDB == WebTecTipoDB.Sql)
                {
                    query = "SELECT Intermediario, IdIntermediario as IdFattura, RagioneSociale as Cedente, CodiceFiscale as CedenteCodiceFiscale, \r\n                    TipoDocumento, DataDocumento as DataFattura, ImportoFattura, NDocumento as NFattura, NomeFileXml,\r\n                    CONVERT(date, DataOraInvioRicezione) as DataRicezione,\r\n                    CONVERT(time, DataOraInvioRicezione) as OraRicezione, CodiceStatoGestionale, CodiceStatoGestionale as CodiceStatoAggiornato\r\n                    FROM T2_FattureElettroniche WHERE TipoFattura = 1";
                    if (daDataRicezione.HasValue)
                        query += " AND DataOraInvioRicezione >= @daDataRicezione";
                    if (aDataRicezione.HasValue)
                    {
                        // Moving the end date to 23:59:59 makes the whole final day inclusive when
                        // the date is passed at midnight: a 00:00 end becomes 23:59:59 of that
                        // day.
                        aDataRicezione = aDataRicezione.Value.AddHours(23).AddMinutes(59).AddSeconds(59);
                        query += " AND DataOraInvioRicezione <= @aDataRicezione";
                    }
                }
                else
                {
                    query = "SELECT Intermediario, IdIntermediario as IdFattura, RagioneSociale as Cedente, CodiceFiscale as CedenteCodiceFiscale, TipoDocumento, DataDocumento as DataFattura, ImportoFattura, NDocumento as NFattura, NomeFileXml, DateValue(DataOraInvioRicezione) as DataRicezione, CodiceStatoGestionale, CodiceStatoGestionale as CodiceStatoAggiornato FROM T2_FattureElettroniche WHERE TipoFattura = 1";
                    if (daDataRicezione.HasValue)
                        query += " AND [DataOraInvioRicezione] >= @daDataRicezione";
                    if (aDataRicezione.HasValue)
                    {
                        aDataRicezione = aDataRicezione.Value.AddHours(23).AddMinutes(59).AddSeconds(59);
                        query += " AND [DataOraInvioRicezione] <= @aDataRicezione";
                    }
                }

                if (daDataFattura.HasValue)
                    query += " AND DataDocumento  >= @daDataFattura";
                if (aDataFattura.HasValue)
                    query += " AND DataDocumento <= @aDataFattura";

                if (statoGestionale.HasValue)
                {
                    // The state enum is sent as the text of its integer value.
                    stato = ((int)statoGestionale).ToString();
                    query += " AND CodiceStatoGestionale = @idStato";
                }

                if (cfPivaFornitore != null)
                    query += " AND CodiceFiscale = @cfPivaFornitore";
                if (nomeFornitore != null)
                {
                    // Wrapping the name in % makes LIKE a substring match, so the given text
                    // matches anywhere in RagioneSociale.
                    cedenteStr = "%" + nomeFornitore + "%";
                    query += " AND RagioneSociale like @nomeLike";
                }

                var result = conn.Query<EstremiFattura>(query, new
                {
                    daDataRicezione,
                    aDataRicezione,
                    daDataFattura,
                    aDataFattura,
                    idStato = stato,
                    cfPivaFornitore,
                    nomeLike = cedenteStr
                }).ToList();

                // Both counts equal the number of rows returned, since no paging is applied.
                var ritorno = new RisultatoRicerca
                {
                    NumeroRisultati = result.Count,
                    TotaleRisultati = result.Count,
                    ElencoRisultati = result.ToArray()
                };

                return ritorno;
            }
        }
        /// <summary>
        /// Looks up one invoice by the intermediary's id; null when no row matches.
        /// </summary>
        public static EstremiFattura RicercaFatturainDatabase(CredenzialiServizio credenziali, int idFattura)
        {
            using (IDbConnection conn = GestioneDatabase.Connessione(credenziali))
            {
                string query = "";
                string whereClause = "";
                // 0: SQLServer, 1: Access
                if (credenziali.TipoServizio == TipoServizio.FatturaPerTutti)
                {
                    // The intermediary code follows TipoServizio: 2 for FatturaPerTutti and 1 for
                    // any other value, the same codes the import methods write.
                    whereClause = " WHERE Intermediario = 2 AND IdIntermediario = @idFattura";
                }
                else
                {
                    whereClause = " WHERE Intermediario = 1 AND IdIntermediario = @idFattura";
                }
                if (credenziali.TipoDB == WebTecTipoDB.Sql)
                {
                    query = "SELECT IdIntermediario as IdFattura, RagioneSociale as Cedente, CodiceFiscale as CedenteCodiceFiscale, \r\n                    TipoDocumento, DataDocumento as DataFattura, ImportoFattura, NDocumento as NFattura, NomeFileXml,\r\n                    CONVERT(date, DataOraInvioRicezione) as DataRicezione,\r\n                    CONVERT(time, DataOraInvioRicezione) as OraRicezione, CodiceStatoGestionale, CodiceStatoGestionale as CodiceStatoAggiornato\r\n                    FROM T2_FattureElettroniche ";
                }
                else
                {
                    query = "SELECT IdIntermediario as IdFattura, RagioneSociale as Cedente, CodiceFiscale as CedenteCodiceFiscale, TipoDocumento, DataDocumento as DataFattura, ImportoFattura, NDocumento as NFattura, NomeFileXml, DateValue(DataOraInvioRicezione) as DataRicezione, CodiceStatoGestionale, CodiceStatoGestionale as CodiceStatoAggiornato FROM T2_FattureElettroniche ";
                }

                query += whereClause;

                // If several rows share the id, FirstOrDefault keeps the first one returned.
                var result = conn.Query<EstremiFattura>(query, new
                {
                    idFattura

                }).FirstOrDefault();

                // The XML is read from the archive only for a row that was found; if the file is
                // missing, Xml is set to an empty string.
                if (result != null)
                    result.Xml = LeggiFileXML(credenziali, result);

                return result;
            }
        }
        /// <summary>
        /// Stores the invoice's new management state (CodiceStatoAggiornato) in its row, found by
        /// the intermediary that the credentials name and the intermediary's id.
        /// </summary>
        public static void AggiornaStatoGestionale(CredenzialiServizio credenziali, EstremiFattura fattura)
        {
            using (IDbConnection conn = GestioneDatabase.Connessione(credenziali))
            {
                // Only received invoices (TipoFattura 1) are changed. When no row matches, the
                // statement changes nothing and raises no error.
                conn.Execute("UPDATE T2_FattureElettroniche SET CodiceStatoGestionale = @stato " +
                             "WHERE TipoFattura = 1 AND Intermediario = @intermediario AND IdIntermediario = @idFattura", new
                {
                    stato = (int)fattura.CodiceStatoAggiornato,
                    intermediario = credenziali.TipoServizio == TipoServizio.FatturaPerTutti ? 2 : 1,
                    idFattura = fattura.IdFattura
                });
            }
        }
    /// <summary>
    /// Rebuilds archive\year\MM from DataRicezione, which must have a value, and returns the file's
    /// text. It returns an empty string when NomeFileXml does not exist in that folder.
    /// </summary>
    public static string LeggiFileXML(CredenzialiServizio Credenziali, EstremiFattura fatt)
        {
            var fileContent = "";

            string month = fatt.DataRicezione.Value.Month.ToString();

            if (month.Length == 1)
                month = "0" + month;

            string percorso = Path.Combine(Credenziali.PercorsoArchiviazioneXML, fatt.DataRicezione.Value.Year.ToString(), month);

            if (File.Exists(Path.Combine(percorso, fatt.NomeFileXml)))
            {

                byte[] fileBytes = File.ReadAllBytes(Path.Combine(percorso, fatt.NomeFileXml));

                // The first two bytes choose the decoding. FF FE or FE FF byte-order marks select
                // UTF-16 little or big endian, and a '<' paired with a zero byte, in either order,
                // selects UTF-16 without a mark. Anything else, including files shorter than two
                // bytes, is read as UTF-8. GetString does not strip a mark, so it stays at the
                // start of the text.
                if (fileBytes.Length >= 2)
                {
                    if (fileBytes[0] == 0xFF && fileBytes[1] == 0xFE)
                        fileContent = Encoding.Unicode.GetString(fileBytes);
                    else if (fileBytes[0] == 0xFE && fileBytes[1] == 0xFF)
                        fileContent = Encoding.BigEndianUnicode.GetString(fileBytes);
                    else if (fileBytes[0] == 0x3C && fileBytes[1] == 0x00)
                        fileContent = Encoding.Unicode.GetString(fileBytes);
                    else if (fileBytes[0] == 0x00 && fileBytes[1] == 0x3C)
                        fileContent = Encoding.BigEndianUnicode.GetString(fileBytes);
                    else
                        fileContent = Encoding.UTF8.GetString(fileBytes);
                }
                else fileContent = Encoding.UTF8.GetString(fileBytes);
            }
            else fileContent = "";

            return fileContent;
        }

        /// <summary>
        /// Uses the same path and missing-file rule as LeggiFileXML, but ReadAllText detects the
        /// encoding only from a byte-order mark and otherwise assumes UTF-8, so unmarked UTF-16 is
        /// not recognised.
        /// </summary>
        public static string LeggiFileXML_OLD (CredenzialiServizio Credenziali, EstremiFattura fatt)
        {
            var fileContent = "";

            string month = fatt.DataRicezione.Value.Month.ToString();

            if (month.Length == 1)
                month = "0" + month;

            string percorso = Path.Combine(Credenziali.PercorsoArchiviazioneXML, fatt.DataRicezione.Value.Year.ToString(), month);

            if (!File.Exists(Path.Combine(percorso, fatt.NomeFileXml)))
                fileContent = "";
            else
                fileContent = System.IO.File.ReadAllText(Path.Combine(percorso, fatt.NomeFileXml));

            return fileContent;
        }

    }
}
