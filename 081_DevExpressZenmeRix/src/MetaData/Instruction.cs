namespace DevExpress.ZenmeRix.MetaData {
	using System.Reflection.Emit;

	/// <summary>
	/// One IL instruction of a method body.
	/// </summary>
	public class Instruction {
		internal Instruction(int offset, OpCode opCode, int size, object rawArgument, object argument) {
			Offset = offset;
			OpCode = opCode;
			InstructionSize = size;
			RawArgument = rawArgument;
			Argument = argument;
		}
		/// <summary>
		/// Byte offset of the instruction from the start of the method body.
		/// </summary>
		public int Offset { get; private set; }
		public OpCode OpCode { get; private set; }
		/// <summary>
		/// Bytes taken by the opcode and its operand.
		/// </summary>
		public int InstructionSize { get; private set; }
		/// <summary>
		/// The operand as encoded: a metadata token, a number, a branch displacement relative to
		/// the next instruction, or an int[] of displacements for switch; null without operand.
		/// </summary>
		public object RawArgument { get; private set; }
		/// <summary>
		/// The operand resolved where the method's scope allows: the IMetaDataInfo behind a token,
		/// the text of a user string, the local variable signature; else the raw operand.
		/// </summary>
		public object Argument { get; private set; }
		public ControlFlowType ControlFlow {
			get {
				switch(OpCode.FlowControl) {
					case FlowControl.Branch: return ControlFlowType.Branch;
					case FlowControl.Break: return ControlFlowType.Break;
					case FlowControl.Call: return ControlFlowType.Call;
					case FlowControl.Cond_Branch: return ControlFlowType.CondBranch;
					case FlowControl.Meta: return ControlFlowType.Meta;
					case FlowControl.Return: return ControlFlowType.Return;
					case FlowControl.Throw: return ControlFlowType.Throw;
					default: return ControlFlowType.Next;
				}
			}
		}
		public override string ToString() {
			return RawArgument == null
				? string.Format("IL_{0:x4}: {1}", Offset, OpCode.Name)
				: string.Format("IL_{0:x4}: {1} {2}", Offset, OpCode.Name, Argument);
		}
	}
}
