namespace DevExpress.ZenmeRix.MetaData {
	using System.Reflection.Emit;

	/// <summary>
	/// One IL instruction of a method body.
	/// </summary>
	public partial class Instruction {
		internal Instruction(int offset, OpCode opCode, int size, byte[] rawArgument, object argument) {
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
		/// The operand's bytes as encoded in the body (little-endian); null without operand.
		/// </summary>
		public byte[] RawArgument { get; private set; }
		/// <summary>
		/// The operand resolved where the method's scope allows: the IMetaDataInfo behind a token,
		/// the text of a user string, the local variable signature; else the decoded operand (a
		/// token, a number, a branch displacement relative to the next instruction, or an int[] of
		/// displacements for switch as a List<int>).
		/// </summary>
		public object Argument { get; private set; }
		/// <summary>
		/// What a reader of the body attaches to the instruction (a decompiler keeps a switch's
		/// target instructions here).
		/// </summary>
		public object Data { get; set; }
		public InstructionType InstructionType {
			get {
				InstructionType result;
				return _Types.TryGetValue(OpCode.Value, out result) ? result : InstructionType.Unknown;
			}
		}
		static readonly System.Collections.Generic.Dictionary<short, InstructionType> _Types = LoadTypes();
		static System.Collections.Generic.Dictionary<short, InstructionType> LoadTypes() {
			var result = new System.Collections.Generic.Dictionary<short, InstructionType>();
			foreach(System.Reflection.FieldInfo field in typeof(OpCodes).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
				// ldelem and stelem with a type token are Ldelem_Any and Stelem_Any.
				result[((OpCode)field.GetValue(null)).Value] = (InstructionType)System.Enum.Parse(typeof(InstructionType), field.Name == "Ldelem" || field.Name == "Stelem" ? field.Name + "_Any" : field.Name);
			return result;
		}
		public ControlFlowType ControlFlow {
			get {
				switch(OpCode.FlowControl) {
					case FlowControl.Branch: return ControlFlowType.Branch;
					case FlowControl.Break: return ControlFlowType.Break;
					case FlowControl.Call: return ControlFlowType.Call;
					case FlowControl.Cond_Branch: return ControlFlowType.Cond_Branch;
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
