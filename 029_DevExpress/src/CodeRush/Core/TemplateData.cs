/*
 * Holds one expansion of a template: its body text, flags, priority, namespaces in UsingClause,
 * and a context selection that decides when the expansion applies. ContextMatches combines the
 * selected contexts, evaluated through a ContextNode tree built from Context.Selected, with a test
 * on the excluded ones. SetContext, which the Context setter and Clone both use, and the
 * deserialization constructor rebuild _ContextRoot whenever they assign _Context.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using EnvDTE;
using EnvDTE80;

namespace DevExpress.CodeRush.Core
{
	[Serializable, EditorBrowsable( EditorBrowsableState.Never )]
	public class TemplateData : ISerializable, ICloneable, IComparable
	{
		private				string						_Expansion;
		private				bool						_AutoTerminator;
		private				bool						_SuppressLastChar;
		private				bool						_UseDoubleEqualsInsideParens;
		private				ContextPickerData			_Context;
		private				int							_Priority;
		private				StringCollection			_UsingClause;
		/// <summary>
		/// Null after the parameterless constructor or when SetContext receives null;
		/// ContextMatches then treats the selected side as satisfied and GetReadableContext returns
		/// an empty string.
		/// </summary>
		private				ContextNode					_ContextRoot;
		public				TemplateData()
		{
			_Expansion = String.Empty;
			_Context = new ContextPickerData();
			_UsingClause = new StringCollection();
		}
		/// <summary>
		/// The AutoTerminator flag is stored under "_IsExpression", the same name its XML attribute
		/// uses; _Context must be present because _ContextRoot is built from its Selected list.
		/// </summary>
		private				TemplateData( SerializationInfo info, StreamingContext context )
		{
			_Expansion = info.GetString( "_Expansion" );
			_AutoTerminator = info.GetBoolean( "_IsExpression" );
			_UseDoubleEqualsInsideParens = info.GetBoolean( "_UseDoubleEqualsInsideParens" );
			_Priority = info.GetInt32( "_Priority" );
			_Context = (ContextPickerData)info.GetValue( "_Context", typeof( ContextPickerData ) );
			_ContextRoot = new ContextNode( _Context.Selected );
			_UsingClause = (StringCollection)info.GetValue( "_UsingClause", typeof( StringCollection ) );
			_SuppressLastChar = info.GetBoolean( "_SuppressLastChar" );
		}
		/// <summary>
		/// Rewrites the selected and excluded context names in place through RenameContext.
		/// </summary>
		private				void CheckRenamedContexts()
		{
			for( int i = 0; i < _Context.Selected.Count; i++ )
				_Context.Selected[ i ] = RenameContext( (string)_Context.Selected[ i ] );
			for( int i = 0; i < _Context.Excluded.Count; i++ )
				_Context.Excluded[ i ] = RenameContext( (string)_Context.Excluded[ i ] );
		}
		private				string DefaultNameDecorator( string name, string path )
		{
			return name;
		}
		/// <summary>
		/// Maps "System\AutoFill Active" to "System\Intellassist Active" and returns every other
		/// name unchanged.
		/// </summary>
		private				string RenameContext( string text )
		{
			if( text == @"System\AutoFill Active" )
				return @"System\Intellassist Active";
			return text;
		}
		public				override string ToString()
		{
			return ReadableContext;
		}
		public				bool ContextMatches()
		{
			// AND test for each "selected" context
			bool selectedContextMatches;
			// Both tests run on every call, because the final & does not short-circuit.
			if( _ContextRoot != null )
				selectedContextMatches = _ContextRoot.IsSatisfied();
			else
				selectedContextMatches = true;
			// OR test for each "deselected" context

			bool excludedContextMatches = CodeRush.Context.Satisfied( _Context.Excluded, false );

			return selectedContextMatches & excludedContextMatches;
		}
		public				string GetReadableContext( ContextNameDecorator decorator )
		{
			// ReadableContext passes DefaultNameDecorator, which returns each name unchanged.
			if( _ContextRoot != null )
				return _ContextRoot.GetReadableContext( _Context, decorator );
			else
				return string.Empty;
		}
		/// <summary>
		/// Stores context.Clone() rather than the caller's object and rebuilds the tree from the
		/// Selected list; null clears both fields.
		/// </summary>
		public				void SetContext( ContextPickerData context )
		{
			if( context == null )
			{
				_Context = context;
				_ContextRoot = null;
			}
			else
			{
				_Context = context.Clone();
				_ContextRoot = new ContextNode( context.Selected );
			}
		}
		[XmlElement(ElementName = "Body")]
		public				string Expansion
		{
			get
			{
				return _Expansion;
			}
			set
			{
				if( _Expansion == value )
					return;
				_Expansion = value;
			}
		}
		[XmlElement]
		public				ContextPickerData Context
		{
			get
			{
				return _Context;
			}
			set
			{
				SetContext( value );
			}
		}
		[XmlElement]
		public				StringCollection UsingClause
		{
			get
			{
				return _UsingClause;
			}
			set
			{
				_UsingClause = value;
			}
		}
		[XmlAttribute]
		public				int Priority
		{
			get
			{
				return _Priority;
			}
			set
			{
				if( _Priority == value )
					return;
				_Priority = value;
			}
		}
		[XmlAttribute(AttributeName = "IsExpression")]
		[DefaultValue( false )]
		public				bool AutoTerminator
		{
			get
			{
				return _AutoTerminator;
			}
			set
			{
				if( _AutoTerminator == value )
					return;
				_AutoTerminator = value;
			}
		}
		[XmlAttribute]
		[DefaultValue( false )]
		public				bool UseDoubleEqualsInsideParens
		{
			get
			{
				return _UseDoubleEqualsInsideParens;
			}
			set
			{
				if( _UseDoubleEqualsInsideParens == value )
					return;
				_UseDoubleEqualsInsideParens = value;
			}
		}
		[XmlAttribute]
		[DefaultValue( false )]
		public				bool SuppressLastChar
		{
			get
			{
				return _SuppressLastChar;
			}
			set
			{
				if (_SuppressLastChar == value)
					return;
				_SuppressLastChar = value;
			}
		}
		[XmlIgnore]
		public				string ReadableContext
		{
			get
			{
				return GetReadableContext( new ContextNameDecorator( DefaultNameDecorator ) );
			}
		}
		[XmlIgnore]
		public				ContextNode ContextRoot
		{
			get
			{
				return _ContextRoot;
			}
		}
		/// <summary>
		/// Key names must match those the private constructor reads; _ContextRoot is not stored and
		/// is rebuilt on load.
		/// </summary>
		void				ISerializable.GetObjectData( SerializationInfo info, StreamingContext context )
		{
			info.AddValue( "_Expansion", _Expansion );
			info.AddValue( "_IsExpression", _AutoTerminator );
			info.AddValue( "_SuppressLastChar", _SuppressLastChar );
			info.AddValue( "_UseDoubleEqualsInsideParens", _UseDoubleEqualsInsideParens );
			info.AddValue( "_Priority", _Priority );
			info.AddValue( "_Context", _Context );
			info.AddValue( "_UsingClause", _UsingClause );
		}
		object				ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Copies the scalar fields directly, takes the context through SetContext so the copy gets
		/// its own tree, and copies the UsingClause entries through an array into the copy's new
		/// collection.
		/// </summary>
		public				TemplateData Clone()
		{
			TemplateData copy = new TemplateData();
			copy._Expansion = _Expansion;
			copy._SuppressLastChar = _SuppressLastChar;
			copy._AutoTerminator = _AutoTerminator;
			copy._UseDoubleEqualsInsideParens = _UseDoubleEqualsInsideParens;
			copy._Priority = _Priority;
			copy.SetContext( _Context );
			string[] clones = new string[ _UsingClause.Count ];
			_UsingClause.CopyTo( clones, 0 );
			copy._UsingClause.AddRange( clones );
			return copy;
		}
		/// <summary>
		/// Orders expansions by ascending Priority; null sorts after this instance, and any other
		/// type throws.
		/// </summary>
		int					IComparable.CompareTo( object obj )
		{
			if( obj == null )
				return -1;
			if( obj.GetType() != typeof( TemplateData ) )
				throw new ArgumentException( string.Format( "obj must be of type \"{0}\"", typeof( TemplateData ).FullName ) );
			return this._Priority.CompareTo( ( (TemplateData)obj ).Priority );
		}
	}
}
