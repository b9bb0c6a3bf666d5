/*
 * Builds the text of an application configuration file that redirects a fixed set of assembly
 * names to the copies already loaded in the current AppDomain. The constructor fills the name
 * list, and GenerateConfig then scans every loaded assembly, emitting one dependentAssembly record
 * per name match between fixed opening and closing XML fragments. Each record pins the binding to
 * the loaded version and location, so the output reflects whatever happens to be loaded at call
 * time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
    public class AppConfigGenerator {
        string prefix = @"<?xml version =""1.0""?>   <configuration>     <runtime>		<assemblyBinding xmlns = ""urn:schemas-microsoft-com:asm.v1"" > 
";
        string postfix = @"	</assemblyBinding>    </runtime >  </configuration > 
";

        /// <summary>
        /// Placeholders: {0} simple name, {1} public key token in hex, {2} old version range, {3}
        /// loaded version, used twice (for the redirect target and the codeBase version), and {4}
        /// the assembly's CodeBase location.
        /// </summary>
        string assemblyRecord = @"<dependentAssembly> <assemblyIdentity name=""{0}"" publicKeyToken=""{1}"" culture=""neutral""/> <bindingRedirect oldVersion = ""{2}"" newVersion=""{3}""/> <codeBase version = ""{3}"" href=""{4}""/> </dependentAssembly> 
";

        /// <summary>
        /// Names are matched exactly and case-sensitively against AssemblyName.Name; calling this
        /// again would add duplicates and so emit each matching record twice.
        /// </summary>
        protected void InitAssemblies() {
            assemblies.Add("Microsoft.CodeAnalysis.VisualBasic");
            assemblies.Add("Microsoft.CodeAnalysis.CSharp");
            assemblies.Add("Microsoft.CodeAnalysis.Workspaces");
            assemblies.Add("Microsoft.CodeAnalysis");
            assemblies.Add("Microsoft.CodeAnalysis.Features");
            assemblies.Add("Microsoft.CodeAnalysis.EditorFeatures");
            assemblies.Add("Microsoft.CodeAnalysis.VisualBasic.Features");
            assemblies.Add("Microsoft.CodeAnalysis.VisualBasic.Workspaces");
            assemblies.Add("Microsoft.CodeAnalysis.CSharp.Features");
            assemblies.Add("Microsoft.CodeAnalysis.CSharp.Workspaces");
            assemblies.Add("Microsoft.CodeAnalysis.VisualBasic.EditorFeatures");
            assemblies.Add("Microsoft.CodeAnalysis.CSharp.EditorFeatures");
            assemblies.Add("Microsoft.CodeAnalysis.Workspaces.Desktop");
            assemblies.Add("Microsoft.CodeAnalysis.EditorFeatures.Text");
            assemblies.Add("System.Collections.Immutable");
            assemblies.Add("System.Composition.AttributedModel");
            assemblies.Add("System.Reflection.Metadata");
            assemblies.Add("Microsoft.VisualStudio.TestWindow");
            assemblies.Add("Microsoft.VisualStudio.LanguageServices");
            assemblies.Add("System.ValueTuple");
        }

        List<string> assemblies = new List<string>();
        public AppConfigGenerator() {
            InitAssemblies();
        }
        public string GenerateConfig() {
            string result = string.Empty;
            result += prefix;

            var appDomain = System.AppDomain.CurrentDomain;

            // Output order follows the AppDomain's load order, not the list order; an assembly
            // name loaded more than once yields one record per loaded copy.
            foreach (Assembly a in appDomain.GetAssemblies()) {
                var assemblyName = a.GetName();
                foreach (string assembly in assemblies) {
                    if (assemblyName.Name == assembly) {
                        string publicKeyToken = string.Empty;
                        var data = assemblyName.GetPublicKeyToken();
                        // Each token byte becomes two lowercase hex digits, e.g. byte 0x0A gives
                        // "0a", so an 8-byte token yields 16 characters; an unsigned assembly has
                        // an empty token array and gives an empty string.
                        for (int i = 0; i < data.GetLength(0); i++)
                            publicKeyToken += string.Format("{0:x2}", data[i]);
                        result += string.Format(assemblyRecord, assemblyName.Name, publicKeyToken, string.Format("0.0.0.0-{0}", assemblyName.Version.ToString()), assemblyName.Version.ToString(), a.CodeBase);

                    }
                }
            }

            result += postfix;
            return result;
        }

    }
}
