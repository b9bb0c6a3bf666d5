/*
 * Holds the shared options for writing XAML output, with defaults set in the constructor; the WPF,
 * Silverlight and WinRT settings classes derive from it. NumberFormatString is the one property
 * with logic: its setter keeps FullNumberFormatString in step, so callers always get a ready
 * composite-format placeholder.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.XamlTools.Common.ReaderWmf {
	public abstract class BaseXamlWriterSettings {
		public string DefaultImageUriFormatString { get; set; }
		private string _numberFormatString;
		public string FullNumberFormatString { get; private set; }
		public Int32 IndentStep { get; set; }
		public Boolean IsResourceDictionary { get; set; }
		public Int32 MaxDataTextLength { get; set; }
		public Dictionary<String, Object> NamedObjects { get; set; }
		public String NameFormatString { get; set; }
		public String NumberFormatString {
			get { return _numberFormatString; }
			// Wraps the custom numeric format in a composite placeholder, so "0.###" becomes
			// "{0:0.###}", which drops trailing zeros and prints 2.0 as "2"; a null or empty
			// format falls back to plain "{0}".
			set {
				_numberFormatString = value;
				if(String.IsNullOrEmpty(_numberFormatString)) {
					FullNumberFormatString = "{0}";
				} else {
					FullNumberFormatString = "{0:" + _numberFormatString + "}";
				}
			}
		}
		public ResolveImagePathDelegate ResolveImagePath { get; set; }
		public String RootElementKeyValue { get; set; }
		public String RootObject { get; set; }
		public String StartComment { get; set; }
		public Int32 StartIndent { get; set; }
		public Boolean UseCanvasPositionForTranslateTransform { get; set; }
		public Boolean UseColorNames { get; set; }
		public Boolean WriteElementNames { get; set; }
		public Boolean WriteRootObjectResourceKey { get; set; }
		public Boolean WriteTransformationsAsElement { get; set; }
		public const string DefaultXamlNamespaceDeclaration = 
			"xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
			"xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";
		public String XamlNamespace { get; set; }
		/// <summary>
		/// Assigning NumberFormatString through the property rather than the backing field is what
		/// fills FullNumberFormatString here.
		/// </summary>
		public BaseXamlWriterSettings() {
			NamedObjects = new Dictionary<String, Object>();
			XamlNamespace = DefaultXamlNamespaceDeclaration;
			RootObject = "";
			StartComment = "";
			MaxDataTextLength = 0;
			IndentStep = 4;
			UseColorNames = true;
			WriteElementNames = true;
			UseCanvasPositionForTranslateTransform = true;
			WriteTransformationsAsElement = false;
			NumberFormatString = "0.###";
			DefaultImageUriFormatString = "ConvertedImage{0}.{1}";
		}
	}
}
