namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
	/// <summary>
	/// A conditional or unconditional jump within the method body.
	/// </summary>
	internal interface IBranch : IBlockWithTarget {
	}
	internal interface IIfElseBlock : IBlock {
	}
	internal interface IGotoBlock : IBlock {
	}
	internal interface IDoWhileLoopBlock : IBlock {
	}
}
