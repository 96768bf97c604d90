using System;
using System.IO;
using Newtonsoft.Json;
using Welsavio.FatturaElettronicaCreaXml;

namespace CreaXmlEsempio
{
    /// <summary>
    /// Does the host's part: reads an invoice from a JSON file (the shape CreaJson writes), runs
    /// the checks and, when they pass, prints the FatturaPA XML.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Uso: CreaXmlEsempio.exe <fattura.json>");
                return 2;
            }
            TestataDoc fattura = JsonConvert.DeserializeObject<TestataDoc>(File.ReadAllText(args[0]));

            string controlloAzienda = fattura.ControlloDatiAzienda(fattura.DatiAzienda);
            string controlloFattura = fattura.ControlloDatiFattura(fattura);
            string esito = new VerificaDatiDoc().Esito(fattura);
            Console.WriteLine("ControlloDatiAzienda: " + (controlloAzienda ?? "ok"));
            Console.WriteLine("ControlloDatiFattura: " + (controlloFattura ?? "ok"));
            Console.WriteLine("Esito: " + (esito ?? "ok"));
            if (esito != null)
                return 1;

            Console.WriteLine(fattura.CreaTracciatoXml(fattura));
            return 0;
        }
    }
}
