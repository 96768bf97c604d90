/*
 * Runs the command line: parses an optional /u switch and one or more DLL paths, builds a
 * RegistrationJob for each path, then registers or unregisters them in argument order with the
 * RegAsm.exe of each library's own target framework. Every failure path prints a console message
 * and returns a negative ExitCodes value as the process result. The exception classes declared
 * here carry the kind of failure from RegistrationJob back to the catch blocks in Main, which map
 * each kind to its exit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace RegNET
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            Console.WriteLine("Utility registrazione assembly .NET per l'interoperabilità COM");
            Console.WriteLine("**************************************************************");

            if (args.Length == 0)
            {
                Console.WriteLine("ERRORE: argomento riga di comando mancante.");
                Console.WriteLine("        Sintassi corretta: RegNET.exe [/u] <percorso file DLL>");
                return (int)ExitCodes.SyntaxError;
            }

            List<string> libraryPaths = new List<string>();
            bool unRegister = false;
            // The switch is compared after lowercasing, so "/U" works too. It may appear anywhere
            // and applies to every library. Every other argument is taken as a path, so a lone
            // "/u" leaves the list empty and falls into the second syntax error.
            foreach (string arg in args)
            {
                if (arg.ToLower() == "/u")
                {
                    unRegister = true;
                }
                else
                {
                    libraryPaths.Add(arg);
                }
            }

            if (libraryPaths.Count == 0)
            {
                Console.WriteLine("ERRORE: elenco librerie da (de)registrare vuoto.");
                Console.WriteLine("        Sintassi corretta: RegNET.exe [/u] <percorso file DLL>");
                return (int)ExitCodes.SyntaxError;
            }

            List<RegistrationJob> registrationJobs = new List<RegistrationJob>();
            try
            {
                // All paths are checked and every assembly is loaded before any registration
                // starts. A missing file or an unloadable DLL therefore ends the run with nothing
                // registered yet.
                foreach (string libraryPath in libraryPaths)
                {
                    if (File.Exists(libraryPath))
                    {
                        registrationJobs.Add(new RegistrationJob(libraryPath));
                    }
                    else
                    {
                        Console.WriteLine("ERRORE: libreria " + libraryPath + " non trovata.");
                        return (int)ExitCodes.LibraryNotFound;
                    }
                }

                // Jobs run in order, and a failure throws out of the loop. Libraries handled
                // before it stay (un)registered, and the ones after it are not touched.
                foreach (var job in registrationJobs)
                {
                    if (!unRegister)
                    {
                        Console.WriteLine("Registro " + Path.GetFileName(job.LibraryPath)
                            + " con " + job.FrameworkInfo.FrameworkDisplayName + "...");
                        job.Register();
                    }
                    else
                    {
                        Console.WriteLine("Annullo registrazione di " + Path.GetFileName(job.LibraryPath)
                            + " con " + job.FrameworkInfo.FrameworkDisplayName + "...");
                        job.UnRegister();
                    }
                }

                Console.WriteLine("Fatto");
                return (int)ExitCodes.Success;
            }
            catch (FrameworkVersionNotFoundException)
            {
                Console.WriteLine("ERRORE: Impossibile trovare la versione di .NET Framework richiesta dalla libreria.");
                return (int)ExitCodes.FrameworkVersionNotFound;
            }
            catch (RegAsmNotFoundException)
            {
                // Raised by RegistrationJob when PerformChecks found no RegAsm.exe for the
                // library's framework. This includes a target major version other than 2, 3 or 4.
                Console.WriteLine("ERRORE: Impossibile trovare la versione di RegAsm.exe specifica per il framework.");
                return (int)ExitCodes.RegAsmNotFound;
            }
            catch (RegAsmException ex)
            {
                // RegAsmError holds only the tool's standard error text. Its standard output is
                // captured in the exception too but is not printed.
                Console.WriteLine("ERRORE: RegAsm.exe ha restituito il seguente errore:" + Environment.NewLine + ex.RegAsmError);
                return (int)ExitCodes.RegAsmError;
            }
            catch (Exception ex)
            {
                // Catches the rest, such as a file that is not a .NET assembly failing the
                // reflection-only load, or the ArgumentException from FromAssembly. The full
                // exception text is printed.
                Console.WriteLine(ex.ToString());
                return (int)ExitCodes.OtherError;
            }
        }
    }

    [Serializable]
    class FrameworkVersionNotFoundException : ApplicationException
    {
        public FrameworkVersionNotFoundException() { }

        public FrameworkVersionNotFoundException(string message) : base(message) { }
    }

    [Serializable]
    class RegAsmNotFoundException : ApplicationException
    {
        public RegAsmNotFoundException() { }

        public RegAsmNotFoundException(string message) : base(message) { }
    }

    /// <summary>
    /// Has no message. RunRegAsm fills the three properties through an object initializer when
    /// RegAsm exits with a non-zero code.
    /// </summary>
    [Serializable]
    class RegAsmException : ApplicationException
    {
        public int RegAsmExitCode { get; set; }
        public string RegAsmStdOutput { get; set; }
        public string RegAsmError { get; set; }
        public RegAsmException() { }
    }

    /// <summary>
    /// Returned by Main as the process exit code: zero means success, and each negative value names
    /// one kind of failure so a calling script can tell them apart.
    /// </summary>
    enum ExitCodes
    {
        Success = 0,
        SyntaxError = -1,
        LibraryNotFound = -2,
        FrameworkVersionNotFound = -3,
        RegAsmNotFound = -4,
        RegAsmError = -5,
        OtherError = -6,
    }
}
