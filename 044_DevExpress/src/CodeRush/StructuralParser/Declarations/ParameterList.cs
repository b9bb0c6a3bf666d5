using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The parameters of a method, indexer, event or delegate: a view, in order, of the owner's
	/// detail nodes that are parameters. Adding or removing through the view adds the parameter
	/// to (or takes it from) the owner.
	/// </summary>
	[Serializable]
	public sealed partial class ParameterList : LanguageElementCollection, IParameterElementCollection
	{
		readonly LanguageElement _Owner;

		ParameterList()
		{
		}
		ParameterList(LanguageElement owner)
		{
			_Owner = owner;
		}

		/// <summary>The owner's parameters.</summary>
		public static ParameterList Of(LanguageElement owner)
		{
			ParameterList result = new ParameterList(owner);
			for (int i = 0; i < owner.DetailNodeCount; i++)
				if (owner.DetailNodes[i] is Param)
					result.AddItem(owner.DetailNodes[i]);
			return result;
		}
		public static int CountOf(LanguageElement owner)
		{
			int count = 0;
			for (int i = 0; i < owner.DetailNodeCount; i++)
				if (owner.DetailNodes[i] is Param)
					count++;
			return count;
		}

		void AddItem(object item)
		{
			base.Add(item);
		}
		public override int Add(object value)
		{
			if (_Owner != null)
				_Owner.AddDetailNode(value as LanguageElement);
			return base.Add(value);
		}
		public override void Insert(int index, object value)
		{
			if (_Owner != null)
			{
				int detailIndex = index < Count ? _Owner.DetailNodes.IndexOf(this[index]) : -1;
				if (detailIndex < 0)
					_Owner.AddDetailNode(value as LanguageElement);
				else
					_Owner.InsertDetailNode(detailIndex, value as LanguageElement);
			}
			base.Insert(index, value);
		}
		public override void Remove(object obj)
		{
			int index = IndexOf(obj);
			if (index >= 0)
				RemoveAt(index);
		}
		public override void RemoveAt(int index)
		{
			if (_Owner != null)
				_Owner.RemoveDetailNode(base[index] as LanguageElement);
			base.RemoveAt(index);
		}
		public override void Clear()
		{
			if (_Owner != null)
				for (int i = 0; i < Count; i++)
					_Owner.RemoveDetailNode(this[i]);
			base.Clear();
		}

		IParameterElement IParameterElementCollection.this[int index] { get { return base[index] as IParameterElement; } }
		int IParameterElementCollection.IndexOf(IParameterElement e) { return IndexOf(e); }
	}
}
