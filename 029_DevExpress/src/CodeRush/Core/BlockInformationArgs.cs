/*
 * Holds a block's start and end tags and the source points where the block starts and ends, as
 * four freely settable properties. A new instance starts with empty tags and SourcePoint.Empty
 * points, so a reader can test for those values to tell that nothing was filled in. The setters do
 * no checking, so null tags or an end point before the start point are kept exactly as given.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	//-------------------------------------------------------------------------------------
	public class BlockInformationArgs {
		//-------------------------------------------------------------------------------------
		private string _BlockStartTag;
		private string _BlockEndTag;
		private SourcePoint _BlockStartPoint;
		private SourcePoint _BlockEndPoint;

		//-------------------------------------------------------------------------------------
		public BlockInformationArgs() {
			_BlockStartTag = string.Empty;
			_BlockEndTag = string.Empty;
			_BlockStartPoint = SourcePoint.Empty;
			_BlockEndPoint = SourcePoint.Empty;
		}
		//-------------------------------------------------------------------------------------
		public string BlockStartTag {
			get { return _BlockStartTag; }
			set { _BlockStartTag = value; }
		}
		//-------------------------------------------------------------------------------------
		public string BlockEndTag {
			get { return _BlockEndTag; }
			set { _BlockEndTag = value; }
		}
		//-------------------------------------------------------------------------------------
		public SourcePoint BlockStartPoint {
			get { return _BlockStartPoint; }
			set { _BlockStartPoint = value; }
		}
		//-------------------------------------------------------------------------------------
		public SourcePoint BlockEndPoint {
			get { return _BlockEndPoint; }
			set { _BlockEndPoint = value; }
		}
	}
}
