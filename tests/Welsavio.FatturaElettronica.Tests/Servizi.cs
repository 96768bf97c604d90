/*
 * Starts, for one test class, two Python scripts from the stubs folder on free loopback ports: one
 * holding a new SQLite database created from the T2_FattureElettroniche schema, reached through a
 * SQL Server connection string, and one serving a folder of received invoices. The constructor
 * copies the three samples into that folder and stamps each copy's last-write time with its
 * receipt time. It then starts both processes and waits until each accepts TCP connections.
 * Credenziali builds settings that point at the two ports, and Dispose kills both processes and
 * deletes the whole temp tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welsavio.FatturaElettronica.WebTec;

namespace Welsavio.FatturaElettronica.Tests
{
    /// <summary>
    /// Starts the stand-ins of stubs/ on 127.0.0.1 for one test class: the SQL Server one on a
    /// new SQLite file with the T2_FattureElettroniche schema of 003, and the WebTec one on a
    /// folder of received invoices (the test data, with fixed times of receipt).
    /// </summary>
    public sealed class Servizi : IDisposable
    {
        public const string Utente = "demo", Password = "segreta";
        /// <summary>
        /// Receipt times of the three copies; the test downloading up to the first day expects
        /// exactly the first two.
        /// </summary>
        public static readonly DateTime Ricezione1 = new DateTime(2026, 11, 21, 10, 30, 0), Ricezione2 = new DateTime(2026, 11, 21, 18, 45, 0), Ricezione3 = new DateTime(2026, 11, 25, 9, 0, 0);

        /// <summary>
        /// A unique folder per fixture, created in the field initializer so the constructor can
        /// place the WebTec folder and database inside it.
        /// </summary>
        public readonly string Cartella = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "welsavio-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Process sql, webTec;
        private readonly int portaSql, portaWebTec;

        public Servizi()
        {
            string fatture = Directory.CreateDirectory(Path.Combine(Cartella, "webtec")).FullName;
            Copia(FatturaPATests.Ordinaria, fatture, Ricezione1);
            Copia(FatturaPATests.Ordinaria + ".p7m", fatture, Ricezione2);
            Copia(FatturaPATests.Semplificata, fatture, Ricezione3);

            string stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");
            sql = Avvia(Path.Combine(stubs, "tds_server.py"), out portaSql, "--db", Path.Combine(Cartella, "db.sqlite"), "--schema", Path.Combine(stubs, "T2_FattureElettroniche.sql"));
            webTec = Avvia(Path.Combine(stubs, "webtec_server.py"), out portaWebTec, "--cartella", fatture, "--utente", Utente, "--password", Password);
        }

        private static void Copia(string nome, string cartella, DateTime ricezione)
        {
            string destinazione = Path.Combine(cartella, nome);
            File.Copy(FatturaPATests.Dati(nome), destinazione);
            // The last-write time carries the receipt time that the download tests compare
            // against.
            File.SetLastWriteTime(destinazione, ricezione);
        }

        private static Process Avvia(string script, out int porta, params string[] argomenti)
        {
            // Binding port 0 lets the operating system choose a free port, and the listener is
            // stopped so the Python process can bind that number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Each extra argument is wrapped in double quotes so that paths containing spaces stay
            // a single argument.
            var process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port " + porta + " " + string.Join(" ", Array.ConvertAll(argomenti, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
            });
            // Polls for up to about ten seconds, 100 tries 100 ms apart, until a TCP connect
            // succeeds, then returns the running process.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", porta))
                        return process;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("stand-in non avviato: " + script);
        }

        /// <summary>
        /// Credentials as a host sets them, pointing at the stand-ins and at a new archive folder.
        /// </summary>
        public CredenzialiServizio Credenziali(string password = Password)
        {
            // The password argument only reaches the WebTec login; the database connection keeps
            // its own fixed credentials.
            return new CredenzialiServizio
            {
                Utente = Utente,
                Password = password,
                TipoServizio = TipoServizio.WebTec,
                WebTecHostUrl = "http://127.0.0.1:" + portaWebTec,
                WebTecRoot = WebTecTipoRoot.Desktop,
                WebTecDbName = "Welsavio",
                TipoDB = WebTecTipoDB.Sql,
                StringaConnessione = "Server=127.0.0.1," + portaSql + ";Database=Welsavio;User Id=sa;Password=stand-in;Encrypt=false",
                PercorsoArchiviazioneXML = Directory.CreateDirectory(Path.Combine(Cartella, "archivio-" + Guid.NewGuid().ToString("N"))).FullName,
            };
        }

        public void Dispose()
        {
            foreach (Process process in new[] { sql, webTec })
            {
                // Each process is killed and awaited before the folder is deleted, so the tree is
                // not removed while the servers still run.
                process.Kill();
                process.WaitForExit();
            }
            Directory.Delete(Cartella, true);
        }
    }
}
