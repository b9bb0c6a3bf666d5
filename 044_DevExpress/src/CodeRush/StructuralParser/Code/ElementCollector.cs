using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Gathers the elements a filter keeps: from a tree (an element and what is within it) or from a list.</summary>
	public static class ElementCollector
	{
		/// <summary>The element, if the filter keeps it, then the elements within it that it keeps, outer ones first; below an element the filter skips, none.</summary>
		public static IElementCollection Collect(IElement element, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (element == null)
				return result;
			if (filter == null || filter.Apply(element))
				result.Add(element);
			if (filter != null && filter.SkipChildren(element))
				return result;
			foreach (IElement child in new ElementEnumerable(element, filter, true))
				result.Add(child);
			return result;
		}
		/// <summary>The elements within the element that the filter keeps, at any depth.</summary>
		public static IElementCollection CollectAllChildren(IElement element, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (element != null)
				foreach (IElement child in new ElementEnumerable(element, filter, true))
					result.Add(child);
			return result;
		}
		/// <summary>The direct children of the element that the filter keeps.</summary>
		public static IElementCollection CollectDirectChildren(IElement element, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (element != null)
				foreach (IElement child in new ElementEnumerable(element, filter, false))
					result.Add(child);
			return result;
		}
		/// <summary>The items of the list that the filter keeps, in order.</summary>
		public static IElementCollection Filter(IEnumerable elements, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			foreach (object item in elements)
			{
				IElement element = item as IElement;
				if (element != null && (filter == null || filter.Apply(element)))
					result.Add(element);
			}
			return result;
		}
		public static IElementCollection CollectElements(IEnumerable elements, IElementFilter filter)
		{
			return Filter(elements, filter);
		}
	}

	/// <summary>Keeps what another filter leaves out, and the other way round; skips the children that one skips.</summary>
	public class InversionFilter : ElementFilterBase
	{
		readonly IElementFilter _Filter;

		public InversionFilter(IElementFilter filter)
		{
			_Filter = filter;
		}

		public override bool Apply(IElement element)
		{
			return _Filter == null || !_Filter.Apply(element);
		}
		public override bool SkipChildren(IElement element)
		{
			return _Filter != null && _Filter.SkipChildren(element);
		}
	}

	/// <summary>Keeps the elements a predicate accepts.</summary>
	public class PredicateElementFilter : ElementFilterBase
	{
		readonly Predicate<IElement> _Predicate;

		public PredicateElementFilter(Predicate<IElement> predicate)
		{
			_Predicate = predicate;
		}

		public override bool Apply(IElement element)
		{
			return _Predicate != null && _Predicate(element);
		}
	}
}
