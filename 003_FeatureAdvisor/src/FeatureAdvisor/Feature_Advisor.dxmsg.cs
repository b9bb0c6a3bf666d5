/*
 * Plain data records for element-tree analysis: NodeInfo keeps per-node measurements such as
 * subtree size, height and depth, and EditElement keeps one edit step's operation and its costs.
 */
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls;

namespace FeatureAdvisor
{
	#region Models
	struct NodeInfo
	{
		public IElement Node;
		public IElement FavorableChild;
		public int SubTreeSize;
		public int Height;
		public int Depth;
		public int LinearIndex;

		/// <summary>
		/// Counts parent links from Node upward until root or the topmost element, which has no
		/// parent; for example, Node to P to root gives 2, and a null Node or a Node with no parent
		/// gives 0.
		/// </summary>
		public int GetDepth(IElement root)
		{
			if (Node == null)
			{
				return 0;
			}
			if (root == Node || Node.Parent == null)
			{
				return 0;
			}

			int d = 1;
			for (IElement parent = Node.Parent; parent.Parent != null && parent != root; parent = parent.Parent)
			{
				d++;
			}

			return d;
		}
		public override string ToString()
		{
			return string.Format("{0} : s = {1}, h = {2}", Node, SubTreeSize, Height);
		}
	}

	struct EditElement
	{
		public bool IsEmpty { get { return Operation == EditOperation.Empty; } }
		public bool IsMatch { get { return Operation == EditOperation.Match; } }

		EditOperation mOperation;
		public EditOperation Operation { get { return mOperation; } set { mOperation = value; } }

		int mCost;
		public int Cost { get { return mCost; } set { mCost = value; } }

		public int CostToFinish;
		public int CostSumm;

		public override string ToString()
		{
			// Empty entries print the fixed value 0xffff in place of Cost.
			return string.Format("{0}, {1}", Operation, IsEmpty ? 0xffff : Cost);
		}

	}
	#endregion
}
