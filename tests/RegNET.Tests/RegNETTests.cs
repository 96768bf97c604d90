/*
 * Integration tests that run RegNET.exe and the RegAsm.exe built under stubs as child mono
 * processes. They then read the registry values these wrote from a throwaway application domain.
 * Each test instance gets its own temporary folder holding a copy of Jalvevio.Crypto.dll. The
 * constructor resets InstallRoot, so every test starts with the v4.0.30319 RegAsm. The cases cover
 * a register and unregister cycle with its type-library file, a library built for runtime 2.0 that
 * needs a v2.0.50727 RegAsm, and the exit codes of the error paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace RegNET.Tests
{
    /// <summary>
    /// Runs RegNET.exe under mono as a user does, with InstallRoot pointed at the RegAsm stand-in
    /// as the README sets it up. Mono keeps its emulated registry in files and caches it per
    /// application domain, so what the child processes write is read from a fresh domain.
    /// </summary>
    public class RegNETTests : IDisposable
    {
        /// <summary>
        /// The CLSID that registration is expected to write for Jalvevio.Crypto.TripleDES, in upper
        /// case within braces, as RegAsm formats it.
        /// </summary>
        private const string Clsid = "{D25D26E5-C5BA-4AEA-AE91-597BAE9804A4}";
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// xUnit builds one instance per test, so each test gets a fresh, uniquely named temporary
        /// folder; Dispose deletes it with everything inside.
        /// </summary>
        private readonly string cartella = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "regnet-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly string libreria;
        /// <summary>
        /// Goes five levels up from the test bin folder, then down into the built RegAsm's
        /// v4.0.30319 folder, which is where RegNET looks under InstallRoot.
        /// </summary>
        private static readonly string RegAsm = Path.GetFullPath(Path.Combine(Bin, "../../../../../stubs/RegAsm/bin/v4.0.30319/RegAsm.exe"));

        public RegNETTests()
        {
            // /installroot sets InstallRoot to the folder above this RegAsm's v4.0.30319 folder,
            // so RegNET will find this RegAsm.
            Assert.Equal(0, Esegui(RegAsm, out string output, "/installroot"));
            libreria = Path.Combine(cartella, "Jalvevio.Crypto.dll");
            // Registering a copy keeps CodeBase and the .tlb inside the temporary folder, which
            // Dispose removes.
            File.Copy(Path.Combine(Bin, "Jalvevio.Crypto.dll"), libreria);
        }

        public void Dispose()
        {
            Directory.Delete(cartella, true);
        }

        private static string Registro(string chiave, string nome)
        {
            // DoCallBack runs a static method with no arguments or result, so the key and name go
            // in, and the value comes out, through the domain's data slots.
            AppDomain dominio = AppDomain.CreateDomain("registro", null, new AppDomainSetup { ApplicationBase = Bin });
            try
            {
                dominio.SetData("chiave", chiave);
                dominio.SetData("nome", nome);
                dominio.DoCallBack(LeggiRegistro);
                return (string)dominio.GetData("valore");
            }
            finally
            {
                // Unloading in finally discards the domain and whatever registry it cached, so
                // every read starts fresh.
                AppDomain.Unload(dominio);
            }
        }

        private static void LeggiRegistro()
        {
            AppDomain dominio = AppDomain.CurrentDomain;
            // GetValue gives null for a missing key, and the as cast gives null for a non-string
            // value, so callers can assert absence with Assert.Null.
            dominio.SetData("valore", Registry.GetValue((string)dominio.GetData("chiave"), (string)dominio.GetData("nome"), null) as string);
        }

        private static int RegNET(out string output, params string[] args) => Esegui(Path.Combine(Bin, "RegNET.exe"), out output, args);

        private static int Esegui(string exe, out string output, params string[] args)
        {
            // Each argument is wrapped in double quotes, so paths with spaces stay one argument.
            var startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(startInfo))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // block the child.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        // Linux keeps the low byte of the exit code: -1 becomes 255.
        private static int Codice(int exitCode) => exitCode & 0xFF;

        [Fact]
        public void Registra_ScriveProgIdClsidETlb_EPoiLiRimuove()
        {
            // A single library path registers it. The assertions below show this also writes a
            // CodeBase value and a .tlb beside the library.
            Assert.Equal(0, RegNET(out string output, libreria));
            Assert.Contains("Fatto", output);
            Assert.Equal(Clsid, Registro(@"HKEY_CLASSES_ROOT\Jalvevio.Crypto.TripleDES\CLSID", ""));
            Assert.Equal("Jalvevio.Crypto.TripleDES", Registro(@"HKEY_CLASSES_ROOT\CLSID\" + Clsid + @"\InprocServer32", "Class"));
            // CodeBase is the file URI of the temporary copy, not of the library in bin.
            Assert.Equal(new Uri(libreria).AbsoluteUri, Registro(@"HKEY_CLASSES_ROOT\CLSID\" + Clsid + @"\InprocServer32", "CodeBase"));
            string tlb = Path.Combine(cartella, "Jalvevio.Crypto.tlb");
            Assert.Contains("coclass TripleDES", File.ReadAllText(tlb));

            // After /u both registry keys are gone and the .tlb file is deleted as well.
            Assert.Equal(0, RegNET(out output, "/u", libreria));
            Assert.Contains("Fatto", output);
            Assert.Null(Registro(@"HKEY_CLASSES_ROOT\Jalvevio.Crypto.TripleDES\CLSID", ""));
            Assert.Null(Registro(@"HKEY_CLASSES_ROOT\CLSID\" + Clsid, ""));
            Assert.False(File.Exists(tlb));
        }

        [Fact]
        public void Registra_LibreriaPerIlFramework2_ConIlRegAsmDellaVersione2()
        {
            // Built for 2.0 (mcs -sdk:2), the library has no TargetFrameworkAttribute: its image names runtime v2.0.50727.
            string sorgente = Path.Combine(cartella, "Vecchia.cs"), vecchia = Path.Combine(cartella, "Vecchia.dll");
            // A minimal library with assembly-wide ComVisible and a Guid on one public class,
            // which is the filter RegAsm applies when it picks classes to register.
            File.WriteAllText(sorgente, "[assembly: System.Runtime.InteropServices.ComVisible(true)] namespace Vecchia { [System.Runtime.InteropServices.Guid(\"0F4A2C1E-2B7D-4E55-9A11-3C5D7E9F0A21\")] public class Classe { } }");
            // mcs.exe is taken from the folder that holds mscorlib, mono's own library folder.
            Assert.Equal(0, Esegui(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "mcs.exe"), out string output, "-sdk:2", "-target:library", "-out:" + vecchia, sorgente));
            // InstallRoot points at a root that holds only v2.0.50727\RegAsm.exe.
            string regAsm2 = Path.Combine(Directory.CreateDirectory(Path.Combine(cartella, "Framework", "v2.0.50727")).FullName, "RegAsm.exe");
            File.Copy(RegAsm, regAsm2);
            // From here InstallRoot points at the temporary Framework folder, where the only
            // RegAsm is the v2.0.50727 one.
            Assert.Equal(0, Esegui(regAsm2, out output, "/installroot"));
            try
            {
                Assert.Equal(0, RegNET(out output, vecchia));
                Assert.Contains("Fatto", output);
                // RuntimeVersion is copied from the library image, so it reads v2.0.50727 here.
                Assert.Equal("v2.0.50727", Registro(@"HKEY_CLASSES_ROOT\CLSID\{0F4A2C1E-2B7D-4E55-9A11-3C5D7E9F0A21}\InprocServer32", "RuntimeVersion"));
                Assert.Equal(0, RegNET(out output, "/u", vecchia));
            }
            finally
            {
                // Restoring InstallRoot in finally keeps later tests on the v4.0.30319 RegAsm,
                // even when an assertion above fails.
                Esegui(RegAsm, out output, "/installroot");
            }
        }

        [Fact]
        public void Main_PercorsiDiErrore()
        {
            // Negative RegNET codes reach the test as their low byte, so expected values go
            // through Codice.
            Assert.Equal(Codice(-1), RegNET(out string output));
            Assert.Contains("argomento riga di comando mancante", output);

            // Switches alone leave no library to process, which also ends with -1.
            Assert.Equal(Codice(-1), RegNET(out output, "/u", "/U"));
            Assert.Contains("elenco librerie da (de)registrare vuoto", output);

            // Every path is checked first: a missing second library stops before the first is registered.
            Assert.Equal(Codice(-2), RegNET(out output, libreria, Path.Combine(cartella, "Manca.dll")));
            Assert.Contains("non trovata", output);
            Assert.DoesNotContain("Registro", output);

            string nonAssembly = Path.Combine(cartella, "Testo.dll");
            File.WriteAllText(nonAssembly, "non sono un assembly");
            // A file that is not an assembly ends with -6.
            Assert.Equal(Codice(-6), RegNET(out output, nonAssembly));

            // RegAsm cannot write the type library where a folder stands in its place.
            Directory.CreateDirectory(Path.Combine(cartella, "Jalvevio.Crypto.tlb"));
            // The folder named like the .tlb makes RegAsm fail; RegNET passes on RegAsm's error
            // text and returns -5.
            Assert.Equal(Codice(-5), RegNET(out output, libreria));
            Assert.Contains("RegAsm.exe ha restituito il seguente errore", output);
        }
    }
}
