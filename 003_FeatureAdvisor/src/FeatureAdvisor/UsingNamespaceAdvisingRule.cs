/*
 * Suggests a using-template name when a using group or a namespace reference is added. On first
 * use, the C# "Using" template category is read into a map from namespace text to the shortest
 * template name that expands to it. Added namespace references are looked up in that map, with "u"
 * as the fallback, and a new using group gets "ns". CheckCodeDifferences stops at the first
 * element for which CanAdvise reports true.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor {
	public class UsingNamespaceAdvisingRule : AdvisingRuleBase {

		#region NsMnemonics dictionary
		private Dictionary<string, string> _NsMnemonics;

		private Dictionary<string, string> NsMnemonics {
			get {
				if(_NsMnemonics == null)
					InitNsMnemonics();
				return _NsMnemonics;
			}
		}

		/// <summary>
		/// When the category is missing the field stays null, so NsMnemonics returns null and
		/// GetNsMnemonic finds no mnemonic; the lookup is retried on each access.
		/// </summary>
		private void InitNsMnemonics() {
			TemplateCategory category = CodeRush.Templates.FindCategory("Using", "CSharp");
			if(category == null)
				return;

			// Keys are the expansion minus its six-character "using " prefix. On a repeated key
			// the shorter template name wins.
			_NsMnemonics = new Dictionary<string, string>();

			foreach(Template template in category.Templates)
				foreach(object item in template.Items) {
					string expansion = ((TemplateData)item).Expansion;
					if(!string.IsNullOrEmpty(expansion))
						if(expansion.StartsWith("using ")) {
							string nsName = expansion.Substring(6);
							if(_NsMnemonics.ContainsKey(nsName)) {
								if(template.Name.Length < _NsMnemonics[nsName].Length)
									_NsMnemonics[nsName] = template.Name;
							} else
								_NsMnemonics.Add(expansion.Substring(6), template.Name);
						}
				}
		}
		#endregion

		private string GetNsMnemonic(ElementReferenceExpression reference) {
			if(reference == null)
				return string.Empty;

			string nsMnemonic;
			// The reference text gets ";" appended because the keys keep whatever follows "using "
			// in the expansion, so "using System.Text;" is stored as "System.Text;".
			if(NsMnemonics != null && NsMnemonics.TryGetValue(reference.ToString() + ";", out nsMnemonic) && !string.IsNullOrEmpty(nsMnemonic))
				return nsMnemonic;

			return string.Empty;
		}

		/// <summary>
		/// Any other element type adds nothing and returns false. Otherwise the result is
		/// CanAdvise(), which decides whether CheckCodeDifferences stops.
		/// </summary>
		private bool CheckNewElement(IElement newElement) {
			if(newElement == null)
				return false;

			if(newElement.ElementType == LanguageElementType.UsingStatementGroup)
				AddAdvice("ns", FeatureAdviceType.Template, newElement);
			else {
				NamespaceReference nsRef = newElement as NamespaceReference;
				if(nsRef == null)
					return false;

				string nameSpaceMnemonic = GetNsMnemonic(nsRef.FirstDetail as ElementReferenceExpression);
				if(!string.IsNullOrEmpty(nameSpaceMnemonic))
					AddAdvice(nameSpaceMnemonic, FeatureAdviceType.Template, newElement);
				else
					AddAdvice("u", FeatureAdviceType.Template, newElement);
			}
			return CanAdvise();
		}

		public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
			foreach(CodeDifference difference in differences)
				if(difference.Difference == CodeDifferenceType.AddNode
					&& AdvisingHelper.IsElementRealyNew(difference.NewElement, differences))
						if(CheckNewElement(difference.NewElement))
							return;
		}
	}
}
