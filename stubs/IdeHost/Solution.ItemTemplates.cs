// Stand-in for the IDE's item templates and custom tools (EnvDTE80.Solution2.GetProjectItemTemplate,
// ProjectItems.AddFromTemplate, VSLangProj.VSProjectItem.RunCustomTool; the IDE can't run here): an item template
// is a file of the stand-in's ItemTemplates folder (Resource.resx for the IDE's Resource.zip), copied into the
// project's folder under the name asked for; the resource designer's custom tool (ResXFileCodeGenerator) writes a
// .resx's strongly typed class beside it with the framework's StronglyTypedResourceBuilder.
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Resources.Tools;
using EnvDTE;

namespace IdeHost
{
	public partial class DteSolution
	{
		/// <summary>The path of the item template named (its extension aside) in the stand-in's ItemTemplates folder.</summary>
		public string GetProjectItemTemplate(string TemplateName, string Language)
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemTemplates");
			foreach (string file in Directory.GetFiles(folder, Path.GetFileNameWithoutExtension(TemplateName) + ".*"))
				return file;
			throw new FileNotFoundException(string.Format("No item template {0} for {1}.", TemplateName, Language));
		}
	}

	public partial class DteProjectItems
	{
		/// <summary>
		/// Copies the template into the project's folder under the name and adds it to the project; a resource file gets
		/// the resource designer's custom tool, which runs at once, as the IDE's resource template sets it.
		/// </summary>
		public ProjectItem AddFromTemplate(string FileName, string Name)
		{
			string path = Path.Combine(Path.GetDirectoryName(_Project.get_FullName()), Name);
			File.Copy(FileName, path);
			DteProjectItem item = _Project.AddNewItem(path, false);
			if (string.Equals(Path.GetExtension(path), ".resx", StringComparison.OrdinalIgnoreCase))
			{
				item.ItemProperties.Set("CustomTool", DteProjectItem.ResXFileCodeGenerator);
				item.RunCustomTool();
			}
			return item.Proxy;
		}
	}

	public partial class DteProject
	{
		/// <summary>Adds a new file to the project and tells the core (the language's ItemAdded).</summary>
		public DteProjectItem AddNewItem(string path, bool compiled)
		{
			AddItem(path, compiled);
			DteProjectItem item = FindItem(path);
			string events = string.Equals(Path.GetExtension(_FullName), ".vbproj", StringComparison.OrdinalIgnoreCase) ? "VBProjectItemsEvents" : "CSharpProjectItemsEvents";
			_Dte.EventsObject.Raise(events, "ItemAdded", item.Proxy);
			return item;
		}

		/// <summary>The namespace of the project's classes (RootNamespace, else the project's name).</summary>
		public string RootNamespace
		{
			get { return Value(ProjectFile.DocumentElement, "RootNamespace") ?? Path.GetFileNameWithoutExtension(_FullName); }
		}
	}

	public partial class DteProjectItem
	{
		public const string ResXFileCodeGenerator = "ResXFileCodeGenerator";
		VSLangProj.VSProjectItem _LangItem;

		internal DteProperties ItemProperties { get { return _Properties; } }

		/// <summary>The language project's view of the item (ProjectItem.Object), which runs its custom tool.</summary>
		public object get_Object() { return _LangItem ?? (_LangItem = ComStandIn.Create<VSLangProj.VSProjectItem>(this)); }

		/// <summary>
		/// Runs the item's custom tool: the resource designer's (internal or public class) writes the .resx's class
		/// (Name.Designer.cs or .vb, in CustomToolNamespace or the project's root namespace) and adds it to the project.
		/// </summary>
		public void RunCustomTool()
		{
			string tool = (string)_Properties.Item("CustomTool").Value;
			if (tool != ResXFileCodeGenerator && tool != "Public" + ResXFileCodeGenerator)
				return;
			string codeNamespace = (string)_Properties.Item("CustomToolNamespace").Value;
			bool basic = string.Equals(Path.GetExtension(_Project.get_FullName()), ".vbproj", StringComparison.OrdinalIgnoreCase);
			// a Visual Basic file's namespaces lie below the project's root namespace, which the file doesn't write
			if (string.IsNullOrEmpty(codeNamespace) && !basic)
				codeNamespace = _Project.RootNamespace;
			using (CodeDomProvider provider = CodeDomProvider.CreateProvider(basic ? "VisualBasic" : "CSharp"))
			{
				string[] unmatchable;
				var unit = StronglyTypedResourceBuilder.Create(_FullName, Path.GetFileNameWithoutExtension(_FullName), codeNamespace, basic ? _Project.RootNamespace : codeNamespace, provider, tool == ResXFileCodeGenerator, out unmatchable);
				string designer = Path.ChangeExtension(_FullName, ".Designer." + provider.FileExtension);
				using (StreamWriter writer = new StreamWriter(designer))
					provider.GenerateCodeFromCompileUnit(unit, writer, new CodeGeneratorOptions());
				if (_Project.FindItem(designer) == null)
					_Project.AddNewItem(designer, true);
			}
		}
	}
}
