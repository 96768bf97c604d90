/*
 * Describes which .NET Framework a library targets and where that framework's RegAsm.exe and
 * NGen.exe live. FromAssembly derives the framework name from the library's metadata.
 * PerformChecks then maps its major version to a folder under the registry's InstallRoot and
 * probes for the two tools. IsFrameworkInstalled, RegAsmPath and NGenPath keep their defaults
 * until PerformChecks finds the files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace RegNET
{
    class TargetFrameworkInformation
    {
        public string FrameworkName { get; set; }

        public string FrameworkDisplayName { get; set; }

        public bool IsFrameworkInstalled { get; private set; }

        public string RegAsmPath { get; private set; }

        public string NGenPath { get; private set; }

        public void PerformChecks()
        {
            string netRootPath = null;
            // Opened read-only. InstallRoot is the common parent folder of the installed framework
            // versions.
            using (var netFrameworkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework", false))
            {
                netRootPath = (string)netFrameworkKey.GetValue("InstallRoot");
            }

            // Without an install root, IsFrameworkInstalled stays false and both tool paths stay
            // null.
            if (string.IsNullOrEmpty(netRootPath))
            {
                return;
            }

            string rootDir = null;
            // Takes the digit after the "v" of the Version part. For example,
            // ".NETFramework,Version=v4.7.2" splits to "Version=v4.7.2", then "v4.7.2", then "4".
            string targetVersion = FrameworkName.Split(new char[] { ',' })[1].Split(new char[] { '=' })[1].Substring(1, 1).ToLower();
            switch (targetVersion)
            {
                // Versions 3.0 and 3.5 run on the 2.0 runtime, so their tools live in the same
                // folder.
                case "2":
                case "3":
                    rootDir = Path.Combine(netRootPath, "v2.0.50727");
                    break;
                case "4":
                    rootDir = Path.Combine(netRootPath, "v4.0.30319");
                    break;
                // Any other major version leaves the tools unset, and Register later throws
                // RegAsmNotFoundException.
                default:
                    rootDir = null;
                    break;
            }

            if (string.IsNullOrEmpty(rootDir))
            {
                return;
            }

            string regasmPath = Path.Combine(rootDir, "RegAsm.exe");
            if (File.Exists(regasmPath))
            {
                // IsFrameworkInstalled depends only on RegAsm.exe being present.
                this.IsFrameworkInstalled = true;
                this.RegAsmPath = regasmPath;
            }

            string ngenPath = Path.Combine(rootDir, "NGen.exe");
            // NGen is optional and is checked on its own. When it is absent, NGenPath stays null
            // and TryRunningNGen skips it.
            if (File.Exists(ngenPath))
            {
                this.NGenPath = ngenPath;
            }
        }

        public static TargetFrameworkInformation FromAssembly(Assembly asm)
        {
            if (asm == null)
            {
                throw new ArgumentNullException("asm");
            }

            // CustomAttributeData is used because attributes of a reflection-only assembly cannot
            // be instantiated.
            var customAttributes = CustomAttributeData.GetCustomAttributes(asm);
            if (customAttributes.Count == 0)
            {
                throw new ArgumentException(string.Format(
                    "Assembly {0} does not apprear to have any custom attributes.", asm), "asm");
            }

            // Matches on the attribute's text form and takes the first match.
            CustomAttributeData customData = customAttributes.Where(a => a.ToString().Contains("TargetFrameworkAttribute")).FirstOrDefault();
            // Libraries built for 2.0 to 3.5 carry no TargetFrameworkAttribute: the runtime version
            // of the image names the framework, e.g. "v2.0.50727" gives ".NETFramework,Version=v2.0".
            if (customData == null)
            {
                // On this path FrameworkDisplayName stays null, so the console messages show
                // nothing after "con".
                return new TargetFrameworkInformation
                {
                    FrameworkName = ".NETFramework,Version=" + asm.ImageRuntimeVersion.Substring(0, 4),
                };
            }

            // The first constructor argument is the full framework name, e.g.
            // ".NETFramework,Version=v4.7.2". The display name comes from the optional named
            // argument and is null when that argument is absent.
            string fxName = customData.ConstructorArguments[0].Value as string;
            string displayName = customData.NamedArguments
                .Where(na => na.MemberInfo.Name == "FrameworkDisplayName")
                .Select(na => na.TypedValue.Value as string)
                .FirstOrDefault();

            return new TargetFrameworkInformation
            {
                FrameworkName = fxName,
                FrameworkDisplayName = displayName,
            };
        }
    }
}
