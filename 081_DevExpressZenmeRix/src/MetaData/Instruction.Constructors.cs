namespace DevExpress.ZenmeRix.MetaData {
	using System.Reflection.Emit;

	public partial class Instruction {
		/// <summary>
		/// An instruction built rather than read (a rewriter of method bodies inserts these): its size is the
		/// opcode's and the operand's bytes.
		/// </summary>
		public Instruction(int offset, OpCode opCode, byte[] rawArgument, object argument)
			: this(offset, opCode, opCode.Size + (rawArgument == null ? 0 : rawArgument.Length), rawArgument, argument) {
		}
	}
}
