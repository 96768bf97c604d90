// STAND-IN for the .NET Framework's RegAsm.exe, which Mono does not have. It serves RegNET here:
// it loads the named assembly and, for each COM-visible public class with a Guid, writes (or with
// /u removes) the class registration in the registry (Mono's emulated HKEY_CLASSES_ROOT);
// /tlb:path writes a text listing of the COM-visible interfaces and classes in place of a binary
// type library. "RegAsm.exe /installroot" points HKLM\SOFTWARE\Microsoft\.NETFramework\InstallRoot
// at the folder above its own, where RegNET looks for v4.0.30319\RegAsm.exe.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace RegAsmStandIn
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                if (args.Length == 1 && args[0].ToLower() == "/installroot")
                {
                    string root = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) + Path.DirectorySeparatorChar;
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\.NETFramework", "InstallRoot", root);
                    Console.WriteLine("InstallRoot = " + root);
                    return 0;
                }

                // Unix paths start with '/' too, so only the known switches are taken as switches.
                string assemblyPath = args.FirstOrDefault(a => !Regex.IsMatch(a, "^/(u|unregister|codebase|tlb(:.*)?)$", RegexOptions.IgnoreCase));
                bool unregister = args.Any(a => a.ToLower() == "/u" || a.ToLower() == "/unregister");
                bool codebase = args.Any(a => a.ToLower() == "/codebase");
                string tlb = args.Where(a => a.ToLower().StartsWith("/tlb")).Select(a => a.Length > 5 ? a.Substring(5) : Path.ChangeExtension(assemblyPath, "tlb")).FirstOrDefault();
                if (assemblyPath == null)
                {
                    Console.Error.WriteLine("RegAsm : error RA0000 : No input file has been specified");
                    return 100;
                }

                Assembly asm = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
                Type[] classes = asm.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract && IsComVisible(t) && t.IsDefined(typeof(GuidAttribute), false)).ToArray();
                foreach (Type type in classes)
                {
                    string clsid = "{" + type.GUID.ToString().ToUpper() + "}";
                    string progId = Marshal.GenerateProgIdForType(type);
                    if (unregister)
                    {
                        Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
                        Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + clsid, false);
                        continue;
                    }
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
                    {
                        key.SetValue("", type.FullName);
                        key.CreateSubKey("CLSID").SetValue("", clsid);
                    }
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
                    {
                        key.SetValue("", type.FullName);
                        key.CreateSubKey("ProgId").SetValue("", progId);
                        RegistryKey server = key.CreateSubKey("InprocServer32");
                        server.SetValue("", "mscoree.dll");
                        server.SetValue("ThreadingModel", "Both");
                        server.SetValue("Class", type.FullName);
                        server.SetValue("Assembly", asm.FullName);
                        server.SetValue("RuntimeVersion", asm.ImageRuntimeVersion);
                        if (codebase)
                            server.SetValue("CodeBase", new Uri(asm.Location).AbsoluteUri);
                    }
                }

                if (tlb != null && !unregister)
                    File.WriteAllText(tlb, TypeLibrary(asm, classes));
                Console.WriteLine(unregister ? "Types un-registered successfully" : "Types registered successfully");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("RegAsm : error RA0000 : " + ex.Message);
                return 100;
            }
        }

        /// <summary>
        /// A type's own ComVisible attribute wins; without one the assembly's applies, true when absent.
        /// </summary>
        private static bool IsComVisible(Type type)
        {
            var attribute = (ComVisibleAttribute)Attribute.GetCustomAttribute(type, typeof(ComVisibleAttribute), false)
                ?? (ComVisibleAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(ComVisibleAttribute));
            return attribute == null || attribute.Value;
        }

        private static string TypeLibrary(Assembly asm, Type[] classes)
        {
            var text = new StringBuilder();
            text.AppendLine("// Type library listing of " + asm.FullName + " (RegAsm stand-in)");
            text.AppendLine("library " + asm.GetName().Name.Replace('.', '_') + " {");
            foreach (Type type in asm.GetExportedTypes().Where(t => t.IsInterface && IsComVisible(t)))
                text.AppendLine("    interface " + type.Name + " {" + type.GUID.ToString().ToUpper() + "};");
            foreach (Type type in classes)
                text.AppendLine("    coclass " + type.Name + " {" + type.GUID.ToString().ToUpper() + "};");
            text.AppendLine("};");
            return text.ToString();
        }
    }
}
