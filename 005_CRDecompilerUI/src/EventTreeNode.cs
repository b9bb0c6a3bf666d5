namespace CR_DecompilerUI {

	using System.Collections.Generic;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.Decompiler;
	using DevExpress.ZenmeRix.MetaData;


	internal class EventTreeNode : MemberTreeNode {
		IEventInfo _Event;

		MethodTreeNode _AddMethod;
		MethodTreeNode _RemoveMethod;

		public EventTreeNode(MemberDescriptor descriptor, IEventInfo eventInfo) : base(descriptor, eventInfo) {
			_Event = eventInfo;
		}

		/// <summary>
		/// Reparents the accessor node to this event; the same holds for the remove accessor below.
		/// </summary>
		public void SetAddMethod(MethodTreeNode addMethod) {
			_AddMethod = addMethod;
			_AddMethod.SetParent(this);
		}
		public void SetRemoveMethod(MethodTreeNode removeMethod) {
			_RemoveMethod = removeMethod;
			_RemoveMethod.SetParent(this);
		}

		protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache) {
			// The processor builds the event for this node's assembly path, and the cache is then
			// taken from that same processor.
			DevExpress.CodeRush.StructuralParser.Event parsedEvent = processor.GetEvent(_Event, languageID, AssemblyPath);
			cache = GetCacheFromInstructionProcessor(processor);
			return parsedEvent;
		}

		public override IEnumerable<TreeNode> Children {
			get {
				if (_AddMethod != null) { 
					yield return _AddMethod; 
				}
				if (_RemoveMethod != null) { 
					yield return _RemoveMethod; 
				}
			}
		}

		public override int ImageIndex { get { return IconHelper.GetEventIconIndex(_Event); } }
	}
}
