using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Creates the parser and the code generator of a language, found by its id or by a file
	/// extension. The languages live in their own assemblies (C# in the C# language assembly,
	/// Visual Basic and the markup languages here), so the classes are looked up by name: among the
	/// loaded assemblies first, then loaded by the assembly's name.
	/// </summary>
	public class LanguageUtils
	{
		const string StructuralParserNamespace = "DevExpress.CodeRush.StructuralParser.";
		const string CSharpAssembly = "DevExpressCodeRushStructuralPars";

		class LanguageInfo
		{
			public ParserLanguageID ID;
			public string ParserType;
			public string CodeGenType;
			public string Assembly;
			public string[] Extensions;
		}

		static readonly LanguageInfo[] Languages =
		{
			new LanguageInfo { ID = ParserLanguageID.CSharp, ParserType = "CSharp.CSharp30Parser", CodeGenType = "CSharp.CSharpCodeGen", Assembly = CSharpAssembly, Extensions = new[] { ".cs" } },
			new LanguageInfo { ID = ParserLanguageID.VisualBasic, ParserType = "VB.VB90Parser", CodeGenType = "VB.VB90CodeGen", Extensions = new[] { ".vb" } },
			new LanguageInfo { ID = ParserLanguageID.Html, ParserType = "Html.HtmlParser", CodeGenType = "Xml.HtmlXmlCodeGen", Extensions = new[] { ".html", ".htm", ".aspx", ".ascx", ".asax", ".master", ".cshtml", ".vbhtml" } },
			new LanguageInfo { ID = ParserLanguageID.Xml, ParserType = "Xml.NewXmlParser", CodeGenType = "Xml.HtmlXmlCodeGen", Extensions = new[] { ".xml", ".config" } },
			new LanguageInfo { ID = ParserLanguageID.Xaml, ParserType = "Xml.NewXmlParser", CodeGenType = "Xml.HtmlXmlCodeGen", Extensions = new[] { ".xaml" } },
			new LanguageInfo { ID = ParserLanguageID.Css, ParserType = "Css.CssParser", CodeGenType = "Xml.HtmlXmlCodeGen", Extensions = new[] { ".css" } },
			new LanguageInfo { ID = ParserLanguageID.JavaScript, ParserType = "JavaScript.JavaScriptParser", CodeGenType = "JavaScript.JavaScriptCodegen", Extensions = new[] { ".js" } },
		};

		readonly LanguageInfo _Info;

		LanguageUtils(LanguageInfo info)
		{
			_Info = info;
		}

		/// <summary>The utilities of the language, or null for a language without a parser here.</summary>
		public static LanguageUtils Create(ParserLanguageID languageID)
		{
			if (languageID == ParserLanguageID.InternalHTML)
				languageID = ParserLanguageID.Html;
			foreach (LanguageInfo info in Languages)
				if (info.ID == languageID)
					return new LanguageUtils(info);
			return null;
		}
		/// <summary>The utilities of the language of files with the extension (".cs" or "cs"), or null.</summary>
		public static LanguageUtils Create(string fileExtension)
		{
			if (string.IsNullOrEmpty(fileExtension))
				return null;
			string extension = fileExtension.StartsWith(".") ? fileExtension : "." + fileExtension;
			foreach (LanguageInfo info in Languages)
				foreach (string known in info.Extensions)
					if (string.Equals(known, extension, StringComparison.OrdinalIgnoreCase))
						return new LanguageUtils(info);
			return null;
		}

		public ParserLanguageID LanguageID { get { return _Info.ID; } }

		/// <summary>A new parser of the language, or null where its assembly is not there.</summary>
		public ParserBase CreateParser()
		{
			return CreateInstance(_Info.ParserType) as ParserBase;
		}
		/// <summary>A new code generator of the language, or null where its assembly is not there.</summary>
		public CodeGen CreateCodeGen()
		{
			return CreateInstance(_Info.CodeGenType) as CodeGen;
		}

		object CreateInstance(string typeName)
		{
			Type type = FindType(StructuralParserNamespace + typeName, _Info.Assembly);
			return type == null ? null : Activator.CreateInstance(type);
		}
		static Type FindType(string fullName, string assemblyName)
		{
			Type type = typeof(LanguageUtils).Assembly.GetType(fullName);
			if (type != null)
				return type;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(fullName);
				if (type != null)
					return type;
			}
			if (assemblyName == null)
				return null;
			try
			{
				return Assembly.Load(assemblyName).GetType(fullName);
			}
			catch (System.IO.IOException)
			{
				return null;
			}
			catch (BadImageFormatException)
			{
				return null;
			}
		}
	}
}
