/*
 * Models a node in a tree of template categories, each holding child categories, its templates, an
 * enabled flag and an action hint text and color that Template reads through its Category. It
 * persists through XmlSerializer, where the color travels as a "#aarrggbb" string attribute, and
 * through ISerializable, whose GetObjectData key names must match those the private constructor
 * reads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace DevExpress.CodeRush.Core
{
	[Serializable, EditorBrowsable( EditorBrowsableState.Never )]
	public class TemplateCategory : ISerializable
	{
		private				string						_Name;
		private				string						_Comments;
		private				bool						_Enabled;
		private				string						_ActionHint;
		private				Color						_ActionHintColor;
		private				TemplateCategoryCollection	_Categories;
		private				TemplateCollection			_Templates;
		private				bool						_OptExpanded;
		public				TemplateCategory()
		{
			_Name = String.Empty;
			_Comments = String.Empty;
			_Enabled = true;
			_ActionHint = String.Empty;
			_ActionHintColor = Color.Empty;
			_Categories = new TemplateCategoryCollection();
			_Templates = new TemplateCollection();
			_OptExpanded = false;
		}
		private				TemplateCategory( SerializationInfo info, StreamingContext context )
		{
			_Name = info.GetString( "Name" );
			_Comments = info.GetString( "Comments" );
			_Enabled = info.GetBoolean( "Enabled" );
			_Categories = info.GetValue( "Categories", typeof( TemplateCategoryCollection ) ) as TemplateCategoryCollection;
			_Templates = info.GetValue( "Templates", typeof( TemplateCollection ) ) as TemplateCollection;
			_ActionHint = info.GetString( "ActionHint" );
			_ActionHintColor = (Color)info.GetValue( "ActionHintColor", typeof( Color ) );
			_OptExpanded = info.GetBoolean( "OptExpanded" );
		}
		/// <summary>
		/// Formats the 32-bit ARGB value as eight lowercase hex digits after "#". Color.Red
		/// (0xFFFF0000) gives "#ffff0000", and Color.Empty gives "#00000000", which is the declared
		/// default, so an unset color is omitted from the XML.
		/// </summary>
		private static		string ColorToString( Color color )
		{
			return string.Format( "#{0:x8}", color.ToArgb() );
		}
		/// <summary>
		/// Accepts only "#" followed by eight hex digits. Hex parsing fills all 32 bits, so
		/// "#ffff0000" becomes the negative int -65536, and FromArgb then restores alpha 255 and
		/// red 255.
		/// </summary>
		private static		Color StringToColor( string strColor )
		{
			if( strColor[ 0 ] != '#' || strColor.Length != 9 )
				throw new Exception( "Invalid color string!" );
			int argb = int.Parse( strColor.Substring( 1 ), System.Globalization.NumberStyles.HexNumber );
			return Color.FromArgb( argb );
		}
		[XmlAttribute]
		public				string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				if( _Name == value )
					return;
				_Name = value;
			}
		}
		[XmlAttribute]
		[DefaultValue( true )]
		public				bool Enabled
		{
			get
			{
				return _Enabled;
			}
			set
			{
				if( _Enabled == value )
					return;
				_Enabled = value;
			}
		}
		/// <summary>
		/// XML view of ActionHintColor; both directions convert, so a malformed attribute throws
		/// during deserialization.
		/// </summary>
		[XmlAttribute(AttributeName = "ActionHintColor")]
		[DefaultValue( "#00000000" )]
		public				string ActionHintStrColor
		{
			get
			{
				return ColorToString( ActionHintColor );
			}
			set
			{
				ActionHintColor = StringToColor( value );
			}
		}
		[XmlAttribute]
		[DefaultValue( false )]
		public				bool OptExpanded
		{
			get
			{
				return _OptExpanded;
			}
			set
			{
				if( _OptExpanded == value )
					return;
				_OptExpanded = value;
			}
		}
		[XmlElement]
		[DefaultValue( "" )]
		public				string Comments
		{
			get
			{
				return _Comments;
			}
			set
			{
				if( _Comments == value )
					return;
				_Comments = value;
			}
		}
		[XmlElement]
		[DefaultValue( "" )]
		public				string ActionHint
		{
			get
			{
				return _ActionHint;
			}
			set
			{
				if( _ActionHint == value )
					return;
				_ActionHint = value;
			}
		}
		/// <summary>
		/// Get-only collections; XmlSerializer fills the instances the parameterless constructor
		/// creates.
		/// </summary>
		[XmlElement(ElementName = "TemplateCategory")]
		public				TemplateCategoryCollection Categories
		{
			get
			{
				return _Categories;
			}
		}
		[XmlElement(ElementName = "Template")]
		public				TemplateCollection Templates
		{
			get
			{
				return _Templates;
			}
		}
		[XmlIgnore]
		public				Color ActionHintColor
		{
			get
			{
				return _ActionHintColor;
			}
			set
			{
				if( _ActionHintColor == value )
					return;
				_ActionHintColor = value;
			}
		}
		/// <summary>
		/// Collapses this node and has the child collection collapse the children.
		/// </summary>
		public				void CollapseAll()
		{
			_OptExpanded = false;
			_Categories.CollapseAll();
		}
		/// <summary>
		/// Searches the child categories only, not this node's own name.
		/// </summary>
		public				TemplateCategory FindCategory( string name )
		{
			return _Categories.FindCategory( name );
		}
		void				ISerializable.GetObjectData( SerializationInfo info, StreamingContext context )
		{
			info.AddValue( "Name", _Name );
			info.AddValue( "Comments", _Comments );
			info.AddValue( "Enabled", _Enabled );
			info.AddValue( "Categories", _Categories );
			info.AddValue( "Templates", _Templates );
			info.AddValue( "ActionHint", _ActionHint );
			info.AddValue( "ActionHintColor", _ActionHintColor );
			info.AddValue( "OptExpanded", _OptExpanded );
		}
	}
}
