namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Method
	{
		/// <summary>A method declared in source is no constructed (activated) generic: those come from metadata.</summary>
		public bool IsActivatedGeneric { get { return false; } }
		/// <summary>Whether the method carries C++'s typedef modifier.</summary>
		public bool IsTypeDef { get { return AccessSpecifiers.IsTypeDef; } }
		/// <summary>The events a Visual Basic method handles (its Handles clause), as their texts.</summary>
		public System.Collections.Specialized.StringCollection Handles
		{
			get
			{
				System.Collections.Specialized.StringCollection result = new System.Collections.Specialized.StringCollection();
				foreach (Expression handled in HandlesExpressions)
					result.Add(handled.ToString());
				return result;
			}
		}
	}
}
