/*
 * Empty abstract base for build event arguments. Its constructor is protected, so only derived
 * classes create instances.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public abstract class BuildEventArgs : EventArgs {
		protected BuildEventArgs() { }
	}
}
