/*
 * Registers or unregisters one .NET library for COM by running external tools as child processes.
 * The constructor inspects the DLL's metadata to find its target framework and that framework's
 * RegAsm.exe and NGen.exe, and then Register or UnRegister run them. RegAsm failures surface as
 * RegAsmException and stop the caller. NGen runs best effort, and any error from it is swallowed.
 * Both public actions need PerformChecks to have found RegAsm.exe.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace RegNET
{
    class RegistrationJob
    {
        public string LibraryPath { get; private set; }
        public TargetFrameworkInformation FrameworkInfo { get; private set; }

        public RegistrationJob(string libraryPath)
        {
            this.LibraryPath = libraryPath;
            // Reads metadata without executing the library's code. A file that is not a .NET
            // assembly throws here.
            Assembly asm = Assembly.ReflectionOnlyLoadFrom(libraryPath);
            this.FrameworkInfo = TargetFrameworkInformation.FromAssembly(asm);
            this.FrameworkInfo.PerformChecks();
        }

        public void Register()
        {
            if (!FrameworkInfo.IsFrameworkInstalled)
            {
                throw new RegAsmNotFoundException("RegAsm.exe not found for " + FrameworkInfo.FrameworkDisplayName + ".");
            }

            // The type library goes next to the DLL under the same name, e.g. C:\libs\Foo.dll
            // gives C:\libs\Foo.tlb. /codebase records the DLL's file path in the registry.
            this.RunRegAsm("\"" + LibraryPath + "\" /codebase /tlb:\"" + Path.ChangeExtension(LibraryPath, "tlb") + "\"");
            this.TryRunningNGen("install \"" + LibraryPath + "\"");
        }

        public void UnRegister()
        {
            if (!FrameworkInfo.IsFrameworkInstalled)
            {
                throw new RegAsmNotFoundException("RegAsm.exe not found for " + FrameworkInfo.FrameworkDisplayName + ".");
            }
            // NGen is removed before RegAsm runs. The .tlb path is derived the same way Register
            // derives it.
            this.TryRunningNGen("uninstall \"" + LibraryPath + "\"");
            String tlbPath = Path.ChangeExtension(LibraryPath, "tlb");
            // When a type library exists it is unregistered along with the assembly and then
            // deleted. A RegAsm failure throws before File.Delete, so the file is kept in that
            // case.
            if (File.Exists(tlbPath))
            {
                this.RunRegAsm("\"" + LibraryPath + "\" /tlb:\"" + tlbPath + "\" /codebase /u");
                File.Delete(tlbPath);
            }
            else
            {
                this.RunRegAsm("\"" + LibraryPath + "\" /codebase /u");
            }
        }

        private void TryRunningNGen(string commandLineArguments)
        {
            try
            {
                // No NGen.exe was found for this framework, so precompiling is skipped without any
                // message.
                if (string.IsNullOrEmpty(this.FrameworkInfo.NGenPath))
                {
                    return;
                }
                var startInfo = new ProcessStartInfo(FrameworkInfo.NGenPath, commandLineArguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                var outputBuilder = new StringBuilder();
                var errorBuilder = new StringBuilder();
                // Declared with using, so the process object is disposed when the method returns.
                using var ngen = new Process { StartInfo = startInfo };
                // Each line is appended without a separator, so the captured text joins the lines
                // end to end.
                ngen.OutputDataReceived += (_, args) => outputBuilder.Append(args.Data);
                ngen.ErrorDataReceived += (_, args) => errorBuilder.Append(args.Data);
                ngen.Start();
                // Reading both streams asynchronously keeps the child from blocking on a full
                // pipe. The parameterless WaitForExit also waits for those reads to drain.
                ngen.BeginOutputReadLine();
                ngen.BeginErrorReadLine();
                ngen.WaitForExit();
                ngen.CancelOutputRead();
                ngen.CancelErrorRead();
            }
            catch
            {
                // Assorbo l'errore di NGEN perché non è tanto
                // importante quanto la registrazione COM.
            }
        }

        private void RunRegAsm(string commandLineArguments)
        {
            var startInfo = new ProcessStartInfo(FrameworkInfo.RegAsmPath, commandLineArguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var outputBuilder = new StringBuilder();
            var errorBuilder = new StringBuilder();

            using var regasm = new Process { StartInfo = startInfo };
            regasm.OutputDataReceived += (_, args) => outputBuilder.Append(args.Data);
            regasm.ErrorDataReceived += (_, args) => errorBuilder.Append(args.Data);

            regasm.Start();
            regasm.BeginOutputReadLine();
            regasm.BeginErrorReadLine();
            regasm.WaitForExit();
            regasm.CancelOutputRead();
            regasm.CancelErrorRead();

            // For a non-zero exit, e.g. 100, the exception carries that code plus everything
            // captured from both streams.
            if (regasm.ExitCode != 0)
            {
                throw new RegAsmException
                {
                    RegAsmExitCode = regasm.ExitCode,
                    RegAsmStdOutput = outputBuilder.ToString(),
                    RegAsmError = errorBuilder.ToString()
                };
            }
        }
    }
}
