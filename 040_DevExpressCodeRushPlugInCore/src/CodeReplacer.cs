using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using CodeRushCore = DevExpress.CodeRush.Core.CodeRush;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.PlugInCore
{
	public class CodeReplacer
	{
		private DocChangeElementCollection _DocChangeElements;

		public CodeReplacer()
		{
			_DocChangeElements = new DocChangeElementCollection();
		}

		/// <summary>
		/// The finalizer clears the list, which may already be finalized itself, so it checks for
		/// null first.
		/// </summary>
		~CodeReplacer()
		{
			ClearChangeElements();
		}

		#region Support rouutines

		/// <summary>
		/// Returns a new collection holding only non-null elements with a non-empty change range;
		/// the stored list is left as it is.
		/// </summary>
		protected DocChangeElementCollection GetValidDocChangeElements()
		{
			DocChangeElementCollection validCollection = new DocChangeElementCollection();
			if (null == _DocChangeElements || _DocChangeElements.Count == 0)
				return validCollection;
			for (int i = 0; i < _DocChangeElements.Count; i++)
			{
				DocChangeElement dce = _DocChangeElements[i];
				if (null == dce)
					continue;
				SourceRange dceRange = dce.GetChangesRange();
				if (dceRange == SourceRange.Empty)
					continue;
				validCollection.Add( dce );
			}
			return validCollection;
		}
		#endregion

		#region Methods

		public DocChangeElementCollection DocChangeElements
		{
			get
			{
				return _DocChangeElements;
			}
		}

		public DocChangeElementCollection ValidDocChangeElements
		{
			get
			{
				return GetValidDocChangeElements();
			}
		}

		public void AddChangeElement(DocChangeElement changeElement)
		{
			if (null == changeElement)
				return;
			_DocChangeElements.Add( changeElement );
		}

		public void ClearChangeElements()
		{
			if (null != _DocChangeElements)
				_DocChangeElements.Clear();
		}

		public void RemoveChangeElement(DocChangeElement changeElement)
		{
			if (null == changeElement)
				return;
			_DocChangeElements.Remove( changeElement );
		}

		public ArrayList GetAllEditPoints()
		{
			ArrayList result = new ArrayList();
			if (null == _DocChangeElements || _DocChangeElements.Count == 0)
				return result;
			for (int i = 0; i < _DocChangeElements.Count; i++)
			{
				DocChangeElement dce = _DocChangeElements[i];
				if (null == dce)
					continue;
				ArrayList partResult = dce.GetEditPoints();
				if (null != partResult)
					result.AddRange( partResult );
			}
			return result;
		}

		public void ExecuteAllChanges()
		{
			// Applies every element in list order with no compound action or check-out, including
			// elements that ValidDocChangeElements would drop.
			for(int i = 0; i < _DocChangeElements.Count; i++)
			{
				DocChangeElement dce = _DocChangeElements[i];
				if (null == dce)
					continue;
				dce.ApplyChanges();
			}
		}
		#endregion
	}
}
