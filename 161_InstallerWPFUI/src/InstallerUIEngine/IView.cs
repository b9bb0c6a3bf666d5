/*
 * A view with a ready flag, a Ready event and Appear.
 */
using System;
namespace InstallerUIEngine
{
	public interface IView
	{
		bool IsReady { get; }
		event EventHandler Ready;
		void Appear();
	}
}
