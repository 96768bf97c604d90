using System;
using System.IO;

namespace Welsavio.FatturaElettronica
{
    internal static class Utility
    {
        /// <summary>
        /// Appends the exception, with the time and the operation, to FatturaElettronica.log in
        /// the user's local application data (folder Welsavio).
        /// </summary>
        public static void LogEccezione(string operazione, Exception eccezione)
        {
            string cartella = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Welsavio");
            Directory.CreateDirectory(cartella);
            File.AppendAllText(Path.Combine(cartella, "FatturaElettronica.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + operazione + ": " + eccezione + Environment.NewLine);
        }
    }
}
