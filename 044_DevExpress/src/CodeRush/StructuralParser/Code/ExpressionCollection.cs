using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A list of expressions. A list that an element owns (the arguments of a call) tells the
	/// element when items come and go, so that they stay among its detail nodes.
	/// </summary>
	[Serializable]
	public class ExpressionCollection : LanguageElementCollectionBase, IExpressionCollection, IEnumerable<Expression>
	{
		LanguageElement _Owner;
		LanguageElement _Holder;

		public ExpressionCollection()
		{
		}
		public ExpressionCollection(ICollection collection)
			: base(collection)
		{
		}
		/// <summary>Makes the list report its changes to the element that owns it.</summary>
		internal void SetOwner(LanguageElement owner)
		{
			_Owner = owner;
		}
		/// <summary>For a list read from an element's detail nodes: an item added to it becomes one of them.</summary>
		internal void SetHolder(LanguageElement holder)
		{
			_Holder = holder;
		}

		public new Expression this[int index]
		{
			get { return (Expression)base[index]; }
			set
			{
				object old = base[index];
				base[index] = value;
				Changed(old);
			}
		}

		public override int Add(object value)
		{
			if (_Holder != null)
				_Holder.AddDetailNode(value as LanguageElement);
			int index = base.Add(value);
			Changed(null);
			return index;
		}
		internal void AddWithoutNotify(Expression value)
		{
			base.Add(value);
		}
		internal void ReplaceWithoutNotify(int index, Expression value)
		{
			if (value == null)
				base.RemoveAt(index);
			else
				base[index] = value;
		}
		public override void AddRange(ICollection c)
		{
			base.AddRange(c);
			Changed(null);
		}
		public override void Insert(int index, object value)
		{
			base.Insert(index, value);
			Changed(null);
		}
		public override void InsertRange(int index, ICollection c)
		{
			base.InsertRange(index, c);
			Changed(null);
		}
		public override void Remove(object obj)
		{
			int index = IndexOf(obj);
			if (index >= 0)
				RemoveAt(index);
		}
		public override void RemoveAt(int index)
		{
			object old = base[index];
			base.RemoveAt(index);
			Changed(old);
		}
		public override void RemoveRange(int index, int count)
		{
			object[] old = GetRange(index, count).ToArray();
			base.RemoveRange(index, count);
			foreach (object item in old)
				Changed(item);
		}
		public override void Clear()
		{
			object[] old = ToArray();
			base.Clear();
			foreach (object item in old)
				Changed(item);
			Changed(null);
		}
		void Changed(object removed)
		{
			if (_Owner != null)
				_Owner.OnOwnedListChanged(removed);
		}

		int IExpressionCollection.IndexOf(IExpression expression)
		{
			return IndexOf(expression);
		}
		IExpression IExpressionCollection.this[int index]
		{
			get { return base[index] as IExpression; }
		}
		IEnumerator<Expression> IEnumerable<Expression>.GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
	}
}
