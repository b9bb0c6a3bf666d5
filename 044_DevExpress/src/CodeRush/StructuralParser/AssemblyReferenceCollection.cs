/*
 * Keeps a typed list of AssemblyReference objects on top of CollectionBase, with two kinds of
 * matching: Find, Contains and IndexOf compare items with ==, while FindEqual, ContainsEqual,
 * AddUnique and Remove(Reference) use IsEqual. AddUnique and AddRangeUnique build on FindEqual to
 * skip entries already held.
 */
using System.Collections;
using VSLangProj;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class AssemblyReferenceCollection : CollectionBase
	{
		public int Add(AssemblyReference reference)
		{
			return List.Add(reference);
		}

		public void AddUnique(AssemblyReference reference)
		{
			// A held item that IsEqual reports as matching blocks the add, even if it is a
			// different object.
			if (ContainsEqual(reference))
				return;

			Add(reference);
		}

		public void AddRangeUnique(AssemblyReferenceCollection assemblies)
		{
			// A null argument adds nothing; matching entries inside the argument are added once,
			// because each AddUnique call sees the ones added before it.
			if (assemblies == null)
				return;

			for (int i = 0; i < assemblies.Count; i++)
				AddUnique(assemblies[i]);
		}

		public int IndexOf(AssemblyReference reference)
		{
			for (int i = 0; i < List.Count; i++)
				if (this[i] == reference)
					return i;
			// An item that only IsEqual would match does not count here.
			return -1;
		}

		public void Insert(int index, AssemblyReference reference)
		{
			List.Insert(index, reference);
		}

		public void Remove(Reference reference)
		{
			// Maps a project Reference to the stored entry that IsEqual matches; when none
			// matches, the list is left unchanged.
			AssemblyReference found = FindEqual(reference);
			if (found != null)
				Remove(found);
		}

        public void Remove(AssemblyReference reference)
		{
			List.Remove(reference);
		}

		public AssemblyReference Find(AssemblyReference reference)
		{
			foreach (AssemblyReference ar in this)
				if (ar == reference)
					return ar;

			return null;
		}

		public AssemblyReference FindEqual(Reference reference)
		{
			if (reference == null)
				return null;

			for (int i = 0; i < Count; i++)
				if (this[i].IsEqual(reference))
					return this[i];

			return null;
		}

		public AssemblyReference FindEqual(AssemblyReference reference)
		{
			if (reference == null)
				return null;

			for (int i = 0; i < Count; i++)
				if (this[i].IsEqual(reference))
					return this[i];

			return null;
		}

		public bool ContainsEqual(AssemblyReference reference)
		{
			return FindEqual(reference) != null;
		}

		public bool Contains(AssemblyReference reference)
		{
			return Find(reference) != null;
		}

		public AssemblyReference[] ToArray()
		{
			return (AssemblyReference[])InnerList.ToArray(typeof(AssemblyReference));
		}

		public AssemblyReference this[int index]
		{
			get
			{	return ((AssemblyReference)(List[index]));	}
			set
			{	List[index] = value;	}
		}
	}
}
