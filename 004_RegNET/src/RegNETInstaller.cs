/*
 * Hooks the tool into installer-driven setup. Install precompiles the installed assembly with ngen
 * and appends its folder to the machine-wide PATH, so the executable can be started by name from a
 * new prompt. Uninstall undoes both steps in reverse order before calling the base uninstall. Both
 * helpers read the installed assembly's path from the installer context parameter "assemblypath".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace RegNET
{
    [RunInstaller(true)]
    public class RegNETInstaller : Installer
    {
        private IContainer components;

        public RegNETInstaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            this.RunNgen(install: true);
            this.AddToPathVariable(add: true);
        }

        private void AddToPathVariable(bool add)
        {
            // The folder of the installed executable is the entry added to or removed from PATH.
            string assemblyDirectory = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
            string currentPathVariable = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Machine);

            // Empty entries are dropped, so the value written back loses them. For example,
            // "C:\A;;C:\B" plus folder "D:\RegNET" becomes "C:\A;C:\B;D:\RegNET".
            var currentPathItems = new List<string>(currentPathVariable.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            if (add)
            {
                // The case-insensitive check keeps a repeated install from adding the folder
                // twice.
                if (!currentPathItems.Contains(assemblyDirectory, StringComparer.InvariantCultureIgnoreCase))
                {
                    currentPathItems.Add(assemblyDirectory);
                }
            }
            else
            {
                if (currentPathItems.Contains(assemblyDirectory, StringComparer.InvariantCultureIgnoreCase))
                {
                    // Removal ignores case too, so an entry spelled differently goes as well.
                    currentPathItems.RemoveAll(item => string.Equals(item, assemblyDirectory, StringComparison.InvariantCultureIgnoreCase));
                }
            }

            var newPathVariable = string.Join(";", currentPathItems.ToArray());
            // This writes the machine-level variable, not the process's own copy, so only
            // processes started afterwards see the change.
            Environment.SetEnvironmentVariable("PATH", newPathVariable, EnvironmentVariableTarget.Machine);
        }

        private void RunNgen(bool install)
        {
            string arguments = install ? "install" : "uninstall";
            // Uses the ngen.exe of the runtime running the installer, unlike RegistrationJob,
            // which picks one by the library's target framework.
            string runtimeDir = RuntimeEnvironment.GetRuntimeDirectory();
            string ngenPath = Path.Combine(runtimeDir, "ngen.exe");

            string assemblyPath = Context.Parameters["assemblypath"];

            var startInfo = new ProcessStartInfo();
            startInfo.FileName = ngenPath;
            startInfo.Arguments = arguments + " \"" + assemblyPath + "\"";

            var ngen = new Process();
            ngen.StartInfo = startInfo;
            ngen.Start();
            // The exit code is never read, so an ngen failure does not fail the install or
            // uninstall.
            ngen.WaitForExit();
        }

        public override void Uninstall(IDictionary savedState)
        {
            // Reverse of Install's order, with the base uninstall last.
            this.AddToPathVariable(false);
            this.RunNgen(install: false);
            base.Uninstall(savedState);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
