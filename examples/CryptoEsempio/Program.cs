using System;

namespace TestCrypto
{
    /// <summary>
    /// The usage example of TripleDES's doc comment, with the text taken from the command line.
    /// </summary>
    class Test
    {
        static void Main(string[] args)
        {
            Jalvevio.Crypto.ITripleDES TDES = new Jalvevio.Crypto.TripleDES();
            string StringaInChiaro = args.Length > 0 ? string.Join(" ", args) : "Testo di prova";
            string IV = TDES.GeneraIV();
            string Chiave = TDES.GeneraChiave();
            string StringaCriptata = TDES.CriptaStringa(StringaInChiaro, Chiave, IV);

            Console.WriteLine("Il testo in chiaro è: " + StringaInChiaro);
            Console.WriteLine("Il testo criptato è: " + StringaCriptata);
            Console.WriteLine("Il testo decriptato è: " + TDES.DecriptaStringa(StringaCriptata, Chiave, IV));
        }
    }
}
