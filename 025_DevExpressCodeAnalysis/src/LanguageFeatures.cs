using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// The engine's features per language (syntax facts and the like): each registered under its type and the
	/// language's name, read back by both. The C# and Visual Basic syntax facts and C#'s syntax services, interpolated-string facts
	/// and current-statement analyzer are there from the start.
	/// </summary>
	public static class LanguageFeatures {
		static readonly ConcurrentDictionary<Tuple<Type, string>, object> features = new ConcurrentDictionary<Tuple<Type, string>, object>();

		static LanguageFeatures() {
			Register<SyntaxNodeFacts>(LanguageNames.CSharp, new CSharpSyntaxNodeFacts());
			Register<SyntaxNodeFacts>(LanguageNames.VisualBasic, new VisualBasicSyntaxNodeFacts());
			Register<LanguageSyntax.LanguageSyntaxService>(LanguageNames.CSharp, new CSharp.LanguageSyntax.CSharpLanguageSyntaxService());
			Register<LanguageSyntax.LanguageSyntaxService>(LanguageNames.VisualBasic, new VisualBasic.LanguageSyntax.VisualBasicLanguageSyntaxService());
			Register(LanguageNames.CSharp, new NameHelper());
			Register(LanguageNames.VisualBasic, new NameHelper());
			Register(LanguageNames.CSharp, new ReferenceLocationClassifier());
			Register(LanguageNames.VisualBasic, new ReferenceLocationClassifier());
			Register<InterpolatedStringFacts>(LanguageNames.CSharp, new CSharpInterpolatedStringFacts());
			Register<Debugger.CurrentStatementAnalyzer>(LanguageNames.CSharp, new Debugger.CSharp.CSharpCurrentStatementAnalyzer());
		}

		public static void Register<T>(string language, T feature) where T : class {
			var key = Tuple.Create(typeof(T), language ?? string.Empty);
			if(feature == null)
				features.TryRemove(key, out _);
			else
				features[key] = feature;
		}

		/// <summary>The language's feature of the type, or null when the language has none.</summary>
		public static T GetFeature<T>(this string language) where T : class {
			if(language == null)
				return null;
			return features.TryGetValue(Tuple.Create(typeof(T), language), out var feature) ? feature as T : null;
		}
	}

	/// <summary>The <see cref="LanguageFeatures"/> as a service of the engine's composition.</summary>
	public interface ILanguageFeatures {
		T GetFeature<T>(string language) where T : class;
	}

	[Export(typeof(ILanguageFeatures))]
	public class LanguageFeaturesService : ILanguageFeatures {
		public T GetFeature<T>(string language) where T : class => LanguageFeatures.GetFeature<T>(language);
	}
}
