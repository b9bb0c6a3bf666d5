/*
 * Keeps parameter declarations in order and finds them by object or by name, returning the first
 * matching index or -1. GetNext and GetPrev move one position at a time through GetNextInternal or
 * GetPrevInternal until a predicate accepts a parameter, either wrapping at the ends or stopping
 * there. The two-argument overloads skip extension parameters, and the InnerParam ones also skip
 * out and ref parameters.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_CreateOverload
{
	public class ParamDeclarationCollection : CollectionBase
	{
		public int Add(ParamDeclaration declaration)
		{
			return base.List.Add(declaration);
		}

		public int IndexOf(ParamDeclaration declaration)
		{
			for (int result = 0; result < this.List.Count; ++result)
			{
				if (this[result] == declaration)
				{
					return result;
				}
			}
			return -1;
		}

		public int IndexOf(string aParamName)
		{
			return Find(aParamName);
		}

		public void Insert(int index, ParamDeclaration declaration)
		{
			List.Insert(index, declaration);
		}

		public void Remove(ParamDeclaration declaration)
		{
			List.Remove(declaration);
		}

		public int Find(ParamDeclaration declaration)
		{
			if (declaration != null)
			{
				for (int result = 0; result < base.Count; ++result)
				{
					if (this[result] == declaration)
					{
						return result;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Uses string ==, so matching is case-sensitive, and with duplicate names the first index
		/// wins.
		/// </summary>
		public int Find(string aParamName)
		{
			for (int result = 0; result < base.Count; ++result)
			{
				if (this[result].Name == aParamName)
				{
					return result;
				}
			}
			return -1;
		}

		public bool Contains(string aParamName)
		{
			return Find(aParamName) > -1;
		}

		public bool Contains(ParamDeclaration declaration)
		{
			return Find(declaration) > -1;
		}

		/// <summary>
		/// A declaration not in the list gives index -1, so stepping starts at the first element.
		/// Without cycling, the last element returns itself, which GetNext relies on to spot the
		/// end. An empty collection makes the indexer throw.
		/// </summary>
		private ParamDeclaration GetNextInternal(ParamDeclaration declaration, bool useCycle)
		{
			bool flag = true;
			int num = IndexOf(declaration);
			num++;
			if (num > Count - 1)
			{
				if (!useCycle)
				{
					num = Count - 1;
				}
				else if (useCycle == flag)
				{
					num = 0;
				}
			}
			return this[num];
		}

		/// <summary>
		/// For a declaration not in the list, -1 minus one is below zero, so the result is the
		/// first element without cycling and the last with it.
		/// </summary>
		private ParamDeclaration GetPrevInternal(ParamDeclaration declaration, bool useCycle)
		{
			bool flag = true;
			int num = IndexOf(declaration);
			num--;
			if (num < 0)
			{
				if (!useCycle)
				{
					num = 0;
				}
				else if (useCycle == flag)
				{
					num = Count - 1;
				}
			}
			return this[num];
		}

		/// <summary>
		/// Example: for a, b(out), c with the inner-param check and no cycling, starting at a, b is
		/// rejected and c accepted. If nothing qualifies, the starting declaration comes back,
		/// never null.
		/// </summary>
		public ParamDeclaration GetNext(ParamDeclaration declaration, bool useCycle, Predicate<ParamDeclaration> check)
		{
			ParamDeclaration current = declaration;
			int steps = 0;
			do
			{
				current = GetNextInternal(current, useCycle);
				if (check == null || check.Invoke(current))
				{
					break;
				}
				// Without cycling, the step stays on the last element, so a rejected last element
				// ends the search here instead of looping on it.
				if (!useCycle && IndexOf(current) == Count - 1 && !check.Invoke(current))
				{
					current = declaration;
					break;
				}
				// Caps the walk at Count steps when cycling finds no accepted parameter.
				if (++steps >= Count)
				{
					current = declaration;
					break;
				}
			}
			while (current != declaration);
			return current;
		}

		public ParamDeclaration GetPrev(ParamDeclaration declaration, bool useCycle, Predicate<ParamDeclaration> check)
		{
			ParamDeclaration current = declaration;
			int steps = 0;
			do
			{
				current = GetPrevInternal(current, useCycle);
				if (check == null || check.Invoke(current))
				{
					break;
				}
				if (!useCycle && IndexOf(current) == 0 && !check.Invoke(current))
				{
					current = declaration;
					break;
				}
				if (++steps >= Count)
				{
					current = declaration;
					break;
				}
			}
			while (current != declaration);
			return current;
		}

		public ParamDeclaration GetNext(ParamDeclaration declaration, bool useCycle)
		{
			return GetNext(declaration, useCycle, (param) => !param.IsExtension);
		}

		public ParamDeclaration GetPrev(ParamDeclaration declaration, bool useCycle)
		{
			return GetPrev(declaration, useCycle, (param) => !param.IsExtension);
		}

		public ParamDeclaration GetNextInnerParam(ParamDeclaration declaration, bool useCycle)
		{
			return GetNext(declaration, useCycle, (param) => !param.IsExtension && param.Direction != ArgumentDirection.Out && param.Direction != ArgumentDirection.Ref);
		}

		public ParamDeclaration GetPrevInnerParam(ParamDeclaration declaration, bool useCycle)
		{
			return GetPrev(declaration, useCycle, (param) => !param.IsExtension && param.Direction != ArgumentDirection.Out && param.Direction != ArgumentDirection.Ref);
		}

		public ParamDeclaration this[int index]
		{
			get
			{
				return (ParamDeclaration)base.List[index];
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
