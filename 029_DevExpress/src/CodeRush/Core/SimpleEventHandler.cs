/*
 * Handler taking a plain EventArgs, with no sender parameter.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public delegate void SimpleEventHandler(EventArgs ea);
}
