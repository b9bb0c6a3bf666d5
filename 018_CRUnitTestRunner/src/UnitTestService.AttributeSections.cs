using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_UnitTestRunner
{
	partial class UnitTestService
	{
		/// <summary>The sections that hold the attributes, each once, in the attributes' order.</summary>
		private static IAttributeSectionElement[] GetAttributeSections(IAttributeElementCollection attributes)
		{
			List<IAttributeSectionElement> result = new List<IAttributeSectionElement>();
			if (attributes == null)
				return result.ToArray();
			foreach (IAttributeElement attribute in attributes)
			{
				IAttributeSectionElement section = attribute == null ? null : attribute.Parent as IAttributeSectionElement;
				if (section != null && !result.Contains(section))
					result.Add(section);
			}
			return result.ToArray();
		}
	}
}
