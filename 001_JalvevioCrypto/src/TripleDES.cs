using System;

using System.Runtime.InteropServices;

namespace Jalvevio.Crypto
{

  /// <summary>
  /// Clients bound to these DispIds rely on them staying fixed, so renumbering the methods would
  /// break those callers.
  /// </summary>
  [
  Guid("B3F6161F-92C9-469e-AB4C-B91D6A3F2CDF"),
  InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
  ComVisible( true)
  ]
  public interface ITripleDES
  {
    [ComVisible( true )]
      [DispId( 1 )]
      string GeneraIV( );

    [ComVisible( true )]
      [DispId( 2 )]
      string GeneraChiave( );

    [ComVisible( true )]
      [DispId( 3 )]
      string CriptaStringa(string StringaInChiaro, string Chiave, string IV );

    [ComVisible( true )]
      [DispId( 4 )]
      string DecriptaStringa(string StringaCriptata, string Chiave, string IV );
  }

  /// <summary>
  /// Classe che esegue l'algoritmo di cifratura <see cref="System.Security.Cryptography.TripleDESCryptoServiceProvider">TripleDES</see> certificato <b>FIPS 140-2</b>.
  /// </summary>
  /// <remarks>
  ///   La stringa criptata è una Base64 String e quindi utilizzabile <i>out of the box</i> su XML
  /// </remarks>
  /// <example>
  /// <para>
  /// Di seguito vengono riportati alcuni esempi di utilizzo della Classe TripleDES
  /// </para>
  /// <code>
  /// using System ;
  /// using Jalvevio.Crypto ;
  /// 
  /// namespace TestCrypto
  /// {
  ///		/// <summary>
  ///			/// Classe di test per la TripleDES
  ///				/// </summary>
  ///					class Test
  ///					{
  ///						/// <summary>
  ///							/// Entry point per l'applicazione di test
  ///					/// </summary>
  ///			/// <param name="args">Argomenti della riga di comando</param>
  ///		static void Main(string[] args)
  ///		{
  ///			Jalvevio.Crypto.ITripleDES TDES = new Jalvevio.Crypto.TripleDES() ;
  ///			string IV ;
  ///			string Chiave ;
  ///			string StringaCriptata ;
  ///			string StringaInChiaro ;
  ///
  ///			StringaInChiaro = "Testo di prova" ;
  ///			IV = TDES.GeneraIV() ;
  ///			Chiave = TDES.GeneraChiave() ;
  ///			StringaCriptata = TDES.CriptaStringa(StringaInChiaro, Chiave, IV) ;
  ///			
  ///			Console.WriteLine("Il testo in chiaro è: " + StringaInChiaro) ;
  ///			Console.WriteLine("Il testo criptato è: " + StringaCriptata) ;
  ///			Console.WriteLine("Il testo decriptato è: " + TDES.DecriptaStringa(StringaCriptata, Chiave, IV)) ;
  ///
  ///		}
  ///	}
  ///</code>
  /// </example>

  [
  Guid("D25D26E5-C5BA-4aea-AE91-597BAE9804A4"),
  ClassInterface(ClassInterfaceType.None),
  ProgId("Jalvevio.Crypto.TripleDES" ),
  ComVisible( true)
  ]
  public class TripleDES : ITripleDES
  {
    /// <summary>
    /// This one provider instance is shared by every call. GeneraIV and GeneraChiave overwrite its
    /// Key and IV, but encryption and decryption take the key and IV from their arguments, so that
    /// stored state never affects them.
    /// </summary>
    private System.Security.Cryptography.TripleDESCryptoServiceProvider tDESalg ;

    /// <summary>
    /// Costruttore della classe <see cref="TripleDES">TripleDES</see>
    /// </summary>
    
    public TripleDES()
    {
      //
      // Crea un oggetto di tipo TripleDESCryptoServiceProvider
      // Si tratta della classe che effettua effettivamente la cifratura/decifratura
      //
      tDESalg = new System.Security.Cryptography.TripleDESCryptoServiceProvider() ;
    }

    /// <summary>
    /// Genera un vettore di inizializzazione (IV) per la cifratura.
    /// </summary>
    /// <remarks>
    /// Viene generato un vettore di inizializzazione (IV) utilizzato da <b>TripleDES</b>.<br/>
    /// Il valore ritornato è una stringa in Base64 così da poter essere facilmente memorizzabile.
    /// <para>
    /// <b>Esempio di IV</b> : eW7UoG0S5Ss= 
    /// </para>
    /// </remarks>
    [ComVisible( true )]
    public string GeneraIV( )
    {
      // This replaces the provider's IV each time. The 8 IV bytes come out as 12 Base64
      // characters, matching the sample in the remarks.
      tDESalg.GenerateIV() ;
      return(Convert.ToBase64String(tDESalg.IV));
    }

    /// <summary>
    /// Genera una chiave casuale per l'algoritmo di cifratura
    /// </summary>
    /// <remarks>
    /// <b>GeneraChiave</b> genera una chiave <b>casuale</b> da usare nel processo di cifratura/decifratura.<br/>
    /// Il valore ritornato è una stringa in Base64 così da potere essere immagazzinato <span style="border-bottom: thin dashed rgb(0,0,255);">out of the box</span> in un documento XML.
    /// <para>
    ///	<b>Esempio di chiave</b> : OkhVg35NMeZUCdaj8592NFptZdNUKfhI
    /// </para>
    /// </remarks>
    [ComVisible( true )]
    public string GeneraChiave( )
    {
      // The default key is 24 bytes, which gives 32 Base64 characters, matching the sample in the
      // remarks.
      tDESalg.GenerateKey() ;
      return(Convert.ToBase64String(tDESalg.Key));
    }

    /// <summary>
    /// Effettua la cifratura di <i>StringaInChiaro</i>.
    /// </summary>
    /// <remarks>
    /// I parametri <b>necessari</b> alla cifratura sono una stringa contenente il testo da criptare (<B>Stringa in chiaro</B>), la chiave di cifratura e il vettore di inizializzazione (IV).
    /// </remarks>
    /// <param name="StringaInChiaro">La stringa che <b>deve</b> essere criptata</param>
    /// <param name="Chiave">La chiave di cifratura (ottenibile tramite <see cref="TripleDES.GeneraChiave()">GeneraChiave</see>)</param>
    /// <param name="IV">Il vettore di inizializzazione (ottenibile tramite <see cref="TripleDES.GeneraIV()">GeneraIV</see>)</param>
    /// <returns>
    /// Ritorna la stringa criptata in formato <i>Base64</i>.
    /// </returns>
    [ComVisible( true )]
    public string CriptaStringa(string StringaInChiaro, string Chiave, string IV)
    {
        //
      // Crea le variabili per effettuare la cifratura
      // mStream contiene poi la stringa criptata
      //
      System.IO.MemoryStream      mStream ;
      System.Security.Cryptography.CryptoStream cStream ;
      
      // The text is encoded as UTF-16, two bytes per character. For example "Testo di prova" is 14
      // characters, which gives 28 bytes, padded to 32 bytes and returned as 44 Base64 characters.
      // Empty input still gives one full padding block of 8 bytes, or 12 characters.
      byte[]                  ToEncrypt ;
      
      byte[]			stringaInAppoggio ;
      
      // Chiave and IV must be valid Base64, or FromBase64String throws. The key must decode to 16
      // or 24 bytes and the IV to 8 bytes, or CreateEncryptor throws.
      mStream = new System.IO.MemoryStream() ;
      
      
      //
      // Inizializza la chiave di cifratura
      // e il vettore di inizializzazione
      //
      cStream = new System.Security.Cryptography.CryptoStream(mStream,
        tDESalg.CreateEncryptor(Convert.FromBase64String(Chiave), Convert.FromBase64String(IV)),
        System.Security.Cryptography.CryptoStreamMode.Write);
      
      // Trasforma la stringa da cifrare in un vettore di bytes
      ToEncrypt = System.Text.Encoding.Unicode.GetBytes(StringaInChiaro) ;
            
      // Cifra
      cStream.Write(ToEncrypt, 0, ToEncrypt.Length) ;
      // This writes the final padded block. Without it the last partial block would never reach
      // mStream, so it must come before ToArray.
      cStream.FlushFinalBlock() ;
      
      // Ritorna la stringa criptata
      stringaInAppoggio = mStream.ToArray() ;

      string stringaRitorno = Convert.ToBase64String(stringaInAppoggio) ;

      // Closing the CryptoStream also closes mStream, which has already been copied by ToArray.
      cStream.Close() ;
      mStream.Close() ;
      return stringaRitorno;
    }

    /// <summary>
    /// Decifra una <i>StringaCriptata</i> restituendone il valore in chiaro.
    /// </summary>
    /// <remarks>
    /// I parametri <b>necessari</b> alla decifratura sono una stringa contenente il testo da decriptare (<B>Stringa criptata</B>), la chiave di cifratura e il vettore di inizializzazione (IV).
    /// </remarks>
    /// <param name="StringaCriptata">La stringa che <b>deve</b> essere decriptata</param>
    /// <param name="Chiave">La chiave di cifratura (ottenibile tramite <see cref="TripleDES.GeneraChiave()">GeneraChiave</see>)</param>
    /// <param name="IV">Il vettore di inizializzazione (ottenibile tramite <see cref="TripleDES.GeneraIV()">GeneraIV</see>)</param>
    /// <returns>
    /// Ritorna la stringa automaticamente in formato in <i>Unicode</i>.
    /// <para>
    ///	Stringhe <b>ASCII</b> possono essere convertite in stringhe <b>Unicode</b> utilizzando la funzione
    /// del visual basic <b><i>StrConv(Printable, vbFromUnicode)</i></b>
    /// </para>
    /// </returns>
    [ComVisible( true )]
    public string DecriptaStringa(string StringaCriptata, string Chiave, string IV)
    {
      // Trasforma la stringa criptata in un vettore di bytes
      byte[] Source = Convert.FromBase64String(StringaCriptata) ;
      System.IO.MemoryStream mSource = new System.IO.MemoryStream(Source) ;
      
      // Creo le variabili per effettuare la decifratura
      // L'output sarà contenuto in Dest con lo stesso numero di byte della
      // stringa da decifrare
      System.Security.Cryptography.CryptoStream cStream ;
      
      // For the sample text, 32 ciphertext bytes give back 28 plaintext bytes, so the last 4 bytes
      // of Dest stay unused.
      byte[]                  Dest = new System.Byte[Source.Length] ;
      
      // Inizializza la chiave di cifratura
      // e il vettore di inizializzazione
      using System.Security.Cryptography.ICryptoTransform decifratore = tDESalg.CreateDecryptor(Convert.FromBase64String(Chiave), Convert.FromBase64String(IV)) ;
      // Decryption must use the same key and IV that CriptaStringa used, along with its
      // ciphertext.
      cStream = new System.Security.Cryptography.CryptoStream(mSource,
        decifratore,
        System.Security.Cryptography.CryptoStreamMode.Read) ;
      // Read può restituire meno byte di quelli chiesti: legge finché lo stream non è finito
      int byteLetti = 0, letti ;
      // Dest never overflows because the plaintext left after padding is removed is always shorter
      // than the ciphertext. The byteLetti count then keeps the unused tail bytes of Dest out of
      // the decoded string.
      while ((letti = cStream.Read(Dest, byteLetti, Dest.Length - byteLetti)) > 0)
        byteLetti += letti ;
      cStream.Close() ;

      // Restituisce la stringa
      return(System.Text.Encoding.Unicode.GetString(Dest, 0, byteLetti)) ;
    }
    
  

  }

}
