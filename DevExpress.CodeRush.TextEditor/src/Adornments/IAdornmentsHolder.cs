using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>The adornments one layer of one view holds; its layer shows what it holds.</summary>
	public interface IAdornmentsHolder {
		event EventHandler<TextViewAdornmentEventArgs> AdornmentAdded;
		event EventHandler<TextViewAdornmentEventArgs> AdornmentRemoved;
		void Add(TextViewAdornment adornment);
		bool Remove(TextViewAdornment adornment);
		void Clear();
		IEnumerable<TextViewAdornment> GetAllAdornments();
	}
}
