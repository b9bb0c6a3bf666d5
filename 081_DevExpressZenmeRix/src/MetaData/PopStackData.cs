                        
/*
 * Each name spells the stack slots an IL instruction pops in ECMA-335 stack-transition notation;
 * VarPop means the count varies.
 */
namespace DevExpress.ZenmeRix.MetaData {
	#region PopStackData
	/// <summary>
	/// Values are implicit, 0 for Pop0 through 20 for VarPop.
	/// </summary>
	public enum PopStackData {
		Pop0,
		Pop1,
		Pop1Pop1,
		PopI,
		PopIPop1,
		PopIPopI,
		PopIPopIPopI,
		PopIPopI8,
		PopI8PopI8,
		PopIPopR4,
		PopIPopR8,
		PopRef,
		PopRefPop1,
		PopRefPopI,
		PopRefPopIPop1,
		PopRefPopIPopI,
		PopRefPopIPopI8,
		PopRefPopIPopR4,
		PopRefPopIPopR8,
		PopRefPopIPopRef,
		VarPop,
	}
	#endregion
	
}
