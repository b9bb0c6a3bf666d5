/*
 * Provider contract for color, general and host font options. SaveGeneralOptions saves the general
 * options, and GeneralOptionsChanged reports changes to them.
 */
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Wpf;
using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.DebugVisualizer.Options
{
	public interface IOptionsProvider
	{
		IColorOptions ColorOptions { get; }
		IGeneralOptions GeneralOptions { get; }
		IFontAndColorServices HostOptions { get; }
		void SaveGeneralOptions();
		event EventHandler<OptionsChangedEventArgs> GeneralOptionsChanged;
	}
}
