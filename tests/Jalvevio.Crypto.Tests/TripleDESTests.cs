/*
 * Checks the TripleDES helper through ITripleDES: the sizes of the generated IV and key, a round
 * trip that must restore the text, and that a different key does not give the plaintext back.
 */
using System;
using System.Security.Cryptography;
using Jalvevio.Crypto;
using Xunit;

namespace Jalvevio.Crypto.Tests
{
    public class TripleDESTests
    {
        [Fact]
        public void GeneraChiaveEIV_DannoValoriBase64DellaLunghezzaTripleDES()
        {
            ITripleDES tdes = new TripleDES();
            // 8 bytes is the TripleDES block size, used for the IV; 24 bytes is the three-key
            // length.
            Assert.Equal(8, Convert.FromBase64String(tdes.GeneraIV()).Length);
            Assert.Equal(24, Convert.FromBase64String(tdes.GeneraChiave()).Length);
        }

        [Theory]
        [InlineData("Testo di prova")]
        [InlineData("Perché è già così: àèìòù €")]
        public void CriptaStringa_DecriptaStringa_RestituisceIlTesto(string testo)
        {
            ITripleDES tdes = new TripleDES();
            string iv = tdes.GeneraIV();
            string chiave = tdes.GeneraChiave();

            string criptata = tdes.CriptaStringa(testo, chiave, iv);

            Assert.NotEqual(testo, criptata);
            // A second instance decrypts, so the result depends only on text, key and IV. The
            // accented and euro characters exercise the text encoding.
            Assert.Equal(testo, new TripleDES().DecriptaStringa(criptata, chiave, iv));
        }

        [Fact]
        public void DecriptaStringa_ConUnAltraChiave_NonRestituisceIlTesto()
        {
            ITripleDES tdes = new TripleDES();
            string iv = tdes.GeneraIV();
            string criptata = tdes.CriptaStringa("Testo di prova riservato", tdes.GeneraChiave(), iv);
            string altraChiave = tdes.GeneraChiave();

            string decriptata = null;
            try
            {
                decriptata = tdes.DecriptaStringa(criptata, altraChiave, iv);
            }
            catch (CryptographicException)
            {
                // Padding non valido: il testo non viene restituito.
            }
            // Either outcome passes: an exception leaves decriptata null, and wrong output differs
            // from the original.
            Assert.NotEqual("Testo di prova riservato", decriptata);
        }
    }
}
