/*
 * Keeps HintObject items in a typed list with add, insert, remove and lookup by instance or by
 * Name, each lookup scanning linearly and returning -1 or null on no match. It also renders every
 * item onto one Graphics in index order and computes a rectangle enclosing all items' edges
 * together with the origin.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
	public class HintObjectCollection : CollectionBase
	{
		public int Add(HintObject hintObject)
		{
			return this.List.Add(hintObject);
		}
		public void AddRange(HintObjectCollection objects)
		{
			// Adding through InnerList skips CollectionBase's OnValidate and OnInsert hooks that
			// Add and Insert run.
			this.InnerList.AddRange(objects);
		}
		public int IndexOf(HintObject hintObject)
		{
			for (int i = 0; i < this.List.Count; i++)
				if (this[i] == hintObject)
					return i;

			return -1;
		}
		public void Insert(int index, HintObject hintObject)
		{
			this.List.Insert(index, hintObject);
		}
		public void Remove(HintObject hintObject)
		{
			this.List.Remove(hintObject);
		}
		public HintObject Find(HintObject hintObject)
		{
			foreach (HintObject hintObj in this)
				if (hintObj == hintObject)
					return hintObj;
			return null;
		}
		public HintObject FindByName(string name)
		{
			foreach (HintObject hintObj in this)
				if (hintObj.Name == name)
					return hintObj;
			return null;
		}
		public bool Contains(HintObject hintObject)
		{
			return this.Find(hintObject) != null;
		}

		private void ExtendLeftAndTop(HintObject obj, ref int left, ref int top)
		{
			if (left > obj.Left)
				left = obj.Left;
			if (top > obj.Top)
				top = obj.Top;
		}
		private void ExtendRightAndBottom(HintObject obj, ref int right, ref int bottom)
		{
			if (right < obj.Right)
				right = obj.Right;
			if (bottom < obj.Bottom)
				bottom = obj.Bottom;
		}

		public void Render(Graphics g)
		{
			for (int i = 0; i < this.Count; i++)
				this[i].Render(g);
		}
		public Rectangle GetMaxBounds()
		{
			// Bounds start at zero, so the origin always lies inside: one object spanning
			// (10,10)-(20,20) gives Rectangle(0,0,20,20), and an empty collection gives an empty
			// rectangle.
			int left = 0, top = 0, right = 0, bottom = 0;
			for (int i = 0; i < this.Count; i++)
			{
				HintObject hintObj = this[i];
				ExtendLeftAndTop(hintObj, ref left, ref top);
				ExtendRightAndBottom(hintObj, ref right, ref bottom);
			}
			return new Rectangle(left, top, right - left, bottom - top);
		}
		public HintObject this[int index]
		{
			get { return (HintObject)this.List[index]; }
			set { this.List[index] = value; }
		}
	}
}
