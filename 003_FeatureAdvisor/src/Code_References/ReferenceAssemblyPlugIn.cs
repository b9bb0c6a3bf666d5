/*
 * Offers an action that, when the caret is inside an "Undeclared element" issue, adds a reference
 * for the missing assembly to the active project. CheckAvailability maps the active namespace or
 * type reference to the first name in a fixed assembly list that prefixes it. If that assembly is
 * not yet referenced, it stores the name in _AssemblyToAdd. Apply reads that field, so it relies
 * on CheckAvailability having run first, and adds the reference inside one undo group with an
 * explicit undo unit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;

namespace Code_References
{
	public class ReferenceAssemblyPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Filled in InitializePlugIn and cleared in FinalizePlugIn; its order decides which prefix
		/// wins in GetAssemblyName.
		/// </summary>
		List<string> _Assemblies;
		/// <summary>
		/// Set by CheckAvailability and read by Apply; reset to null at the start of each
		/// availability check so a name from an earlier caret position is not reused.
		/// </summary>
		string _AssemblyToAdd;
		private IContainer components;
		private CodeProvider cpReferenceAssembly;

		public ReferenceAssemblyPlugIn()
		{
			InitializeComponent();
			cpReferenceAssembly.EarlyExperience = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.cpReferenceAssembly = new CodeProvider(this.components);
			((ISupportInitialize)(this.cpReferenceAssembly)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			// 
			// cpReferenceAssembly
			// 
			this.cpReferenceAssembly.ActionHintText = "Reference Assembly";
			this.cpReferenceAssembly.AutoActivate = true;
			this.cpReferenceAssembly.AutoUndo = false;
			this.cpReferenceAssembly.Description = "Adds the specified assembly reference to the active project.";
			this.cpReferenceAssembly.ProviderName = "Reference Assembly";
			this.cpReferenceAssembly.Register = false;
			this.cpReferenceAssembly.Apply += new ApplyRefactoringEventHandler(this.cpReferenceAssembly_Apply);
			this.cpReferenceAssembly.CheckAvailability += new CheckAvailabilityEventHandler(this.cpReferenceAssembly_CheckAvailability);
			((ISupportInitialize)(this.cpReferenceAssembly)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			_Assemblies = GetAssembliesList();
		}

		public override void FinalizePlugIn()
		{
			_Assemblies = null;
			base.FinalizePlugIn();
		}

		private List<string> GetAssembliesList()
		{
			// Order matters because GetAssemblyName returns the first prefix match, so longer
			// names come before their prefixes: "System.Drawing.Design" before "System.Drawing",
			// and both before "System".
			return new List<string>
			{ "System.Xml",
			  "System.Windows.Forms",
			  "System.Web.Services",
			  "System.Web.RegularExpressions",
			  "System.Web.Mobile",
			  "System.Web",
			  "System.Transactions",
			  "System.ServiceProcess",
			  "System.Security",
			  "System.Runtime.Serialization.Formatters.Soap",
              "System.Runtime.Remoting",
              "System.Messaging",
              "System.EnterpriseServices",
              "System.Drawing.Design",
              "System.Drawing",
              "System.DirectoryServices.Protocols",
              "System.DirectoryServices",
              "System.Design",
              "System.Deployment",
              "System.Data.SqlXml",
              "System.Data.OracleClient",
              "System.Data",
              "System.Configuration.Install",
              "System.Configuration",
              "System",
              "Microsoft.VisualBasic",
			  "EnvDTE"
			};
		}

		private bool AssemblyReferenced(string name)
		{
			return CodeRush.Source.AssemblyReferenced(name);
		}

		private string GetActiveTypeName()
		{
			string typeName = string.Empty;
			LanguageElement activeElement = CodeRush.Source.Active;
			if (activeElement is NamespaceReference)
				typeName = activeElement.Name;
			else if (activeElement is TypeReferenceExpression)
				typeName = activeElement.ToString();
			// Strips a leading "global." so "global.System.Xml.XmlNode" becomes
			// "System.Xml.XmlNode" and can prefix-match; the name stays empty when the active
			// element is neither kind.
			if (typeName.StartsWith("global."))
				typeName = typeName.Substring("global.".Length);
			return typeName;
		}

		private string GetAssemblyName(string typeName)
		{
			// A plain prefix test where the first match wins, e.g.
			// "System.Web.Services.WebMethodAttribute" returns "System.Web.Services" rather than
			// "System.Web"; an empty type name matches nothing and yields empty.
			foreach (string assemblyName in _Assemblies)
			{
				if (typeName.StartsWith(assemblyName))
					return assemblyName;
			}
			return string.Empty;
		}

		private void cpReferenceAssembly_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			_AssemblyToAdd = null;
			if (!CodeRush.Issues.CaretInside("Undeclared element"))
				return;
			string typeName = GetActiveTypeName();
			string assemblyName = GetAssemblyName(typeName);
			if (CodeRush.StrUtil.IsNullOrEmpty(assemblyName))
				return;
			// An assembly that is already referenced leaves the action unavailable.
			if (!AssemblyReferenced(assemblyName))
			{
				_AssemblyToAdd = assemblyName;
				ea.MenuCaption = ea.HintCaption = "Reference Assembly: " + assemblyName;
				ea.Available = true;
			}
		}

		private void cpReferenceAssembly_Apply(object sender, ApplyContentEventArgs ea)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(_AssemblyToAdd))
				return;
			Project project = CodeRush.Project.Active;
			if (project == null)
				return;
			// AutoUndo is off, so the added reference is recorded as an AddedReferenceUndoUnit
			// inside one undo group; the finally closes the group even if AddReference throws.
			CodeRush.UndoStack.BeginUpdate(this.cpReferenceAssembly.DisplayName);
			try
			{
				AddedReferenceUndoUnit undoUnit = new AddedReferenceUndoUnit(project.AddReference(_AssemblyToAdd));
				CodeRush.UndoStack.Add(undoUnit);
			}
			finally
			{
				CodeRush.UndoStack.EndUpdate();
			}
		}
	}
}
