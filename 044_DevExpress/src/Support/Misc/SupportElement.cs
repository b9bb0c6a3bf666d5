using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element that supports the code without being part of it: comments and preprocessor
	/// directives. Code that rewrites or compares a tree strips these first.
	/// </summary>
	[Serializable]
	public abstract class SupportElement : CodeElement
	{
		[NonSerialized]
		LanguageElement _TargetNode;

		/// <summary>The element the support element documents or stands for, or null.</summary>
		public virtual LanguageElement TargetNode { get { return _TargetNode; } }
		public void SetTarget(LanguageElement target)
		{
			_TargetNode = target;
		}
		/// <summary>A clone has no target of its own until it is placed or one is set.</summary>
		protected override void ResetTreeLinks()
		{
			base.ResetTreeLinks();
			_TargetNode = null;
		}
	}
}
