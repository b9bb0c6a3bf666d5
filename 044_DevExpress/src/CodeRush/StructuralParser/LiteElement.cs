/*
 * Defines the shared base for lightweight code-model elements and a static helper for attaching
 * them to lists. Each element keeps only a parent reference and walks that chain upward to find
 * enclosing types, members, namespaces, projects or an assembly model, and to build dotted full
 * names. Children are found through subclass hooks: a visitor pass for Children and an enumeration
 * for AllChildren. Elements are written to a binary stream as a type byte, a name string and then
 * subclass data. Reading runs in the same order: the type byte picks the instance to create, then
 * the name, an optional parsed file and the data are applied.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Base element that subclasses extend with their own children, locations, cloning and stream
	/// data; the parent is set only through SetParent, which list insertion and deserialization
	/// call.
	/// </summary>
	[Serializable]
	abstract class LiteElement : IElement, ICloneable, IElementModifier
	{
		#region Fields

		/// <summary>
		/// Upward link used by every ancestor query and by FullName; it is null for a root or
		/// detached element.
		/// </summary>
		private IElement _Parent;

		#endregion

		#region Ctors, Dtors

		public LiteElement()
		{
		}

		/// <summary>
		/// Runs CleanUp at finalization, so an override of CleanUp also runs on that thread during
		/// collection.
		/// </summary>
		~LiteElement()
		{
			CleanUp();
		}

		#endregion

		#region ICloneable

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		#region IElement

		IElement IElement.Clone()
		{
			return Clone();
		}

		IElement IElement.Clone(ElementCloneOptions options)
		{
			return Clone(options);
		}

		void IElement.Accept(IElementVisitor visitor)
		{
			Accept(visitor);
		}

		IElement IElement.GetDeclaration()
		{
			return LiteModelUtils.GetDeclaration(this);
		}

		IElement IElement.GetDeclaration(bool restore)
		{
			return LiteModelUtils.GetDeclaration(this, restore);
		}

		/// <summary>
		/// Elements under an assembly model (any IAssemblyModel ancestor) take the converter path;
		/// all others take the restorer path.
		/// </summary>
		LanguageElement IElement.ToLanguageElement()
		{
			if (InReferencedAssembly)
				return LanguageElementConverter.ConvertElement(this);

			return LanguageElementRestorer.ConvertToLanguageElement(this);
		}

		IElementCollection IElement.FindAllReferences()
		{
			return LiteModelUtils.FindAllReferences(this);
		}

		IElementCollection IElement.FindAllReferences(IElement scope)
		{
			return LiteModelUtils.FindAllReferences(scope, this);
		}

		#endregion

		#region Privates

		/// <summary>
		/// Scans the parent's AllChildren in order and returns the item seen just before this one;
		/// null when this is the first child or is not found.
		/// </summary>
		private IElement GetPreviousSibling()
		{
			IElement parent = Parent;
			if (parent == null)
				return null;

			IEnumerable<IElement> allChildren = parent.AllChildren;
			if (allChildren == null)
				return null;

			IElement prev = null;

			// Matching is by reference, so an equal but distinct object is not taken for this
			// element.
			foreach (IElement child in allChildren)
			{
				if (child == this)
					return prev;

				prev = child;
			}

			return null;
		}

		/// <summary>
		/// Mirrors GetPreviousSibling: once the item just passed was this element, the current
		/// child is its next sibling; the last child yields null.
		/// </summary>
		private IElement GetNextSibling()
		{
			IElement parent = Parent;
			if (parent == null)
				return null;

			IEnumerable<IElement> allChildren = parent.AllChildren;
			if (allChildren == null)
				return null;

			IElement prev = null;

			foreach (IElement child in allChildren)
			{
				if (prev == this)
					return child;

				prev = child;
			}

			return null;
		}

		#endregion

		#region Internals

		/// <summary>
		/// Detaching the parent lets the upward chain be released; overrides should call the base
		/// to keep that.
		/// </summary>
		protected virtual void CleanUp()
		{
			_Parent = null;
		}

		/// <summary>
		/// Hook for Clone(options) overrides to copy subclass state; the base copies nothing.
		/// </summary>
		protected virtual void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			
		}

		#endregion

		#region Virtuals

		protected abstract void Accept(IElementVisitor visitor);
		protected abstract IEnumerable<IElement> GetAllChildren();
		/// <summary>
		/// Supplies the last segment of FullName; overriding it changes the full names of this
		/// element and of every element below it.
		/// </summary>
		protected virtual string GetSignaturePart()
		{
			return LiteModelUtils.GetSignaturePart(this);
		}
		/// <summary>
		/// Re-parents every LiteElement in the list to this element and skips items of other types.
		/// </summary>
		protected void SetParent(NodeList list)
		{
			if (list == null)
				return;

			int count = list.Count;
			for (int i = 0; i < list.Count; i++)
			{
				LiteElement element = list[i] as LiteElement;
				if (element != null)
					element.SetParent(this);
			}
		}
		/// <summary>
		/// Unlike NextSibling and PreviousSibling, this indexes into Children, the visitor-built
		/// collection, so it can see a different sibling set; for example index 2 with step -1
		/// returns item 1, and any result outside the collection returns null.
		/// </summary>
		protected IElement GetSibling(int step)
		{
			IElement parent = Parent;
			
			if (parent == null)
				return null;

			IElementCollection children = parent.Children;
			
			if (children == null)
				return null;

			int index = children.IndexOf(this);
			
			if (index < 0)
				return null;

			int offsetIndex = index + step;
			if (offsetIndex < 0 || offsetIndex >= children.Count)
				return null;

			return children[offsetIndex];
		}
		/// <summary>
		/// Inserts into CodeChildren only when that collection already has items; an empty one with
		/// index 0 falls back to AddChild, and any other index, or a child that is not a
		/// LiteElement, is ignored.
		/// </summary>
		protected virtual void InsertChild(int index, IElement child)
		{
			LiteElement element = child as LiteElement;
			if (element == null)
				return;

			IElementCollection codeChildren = CodeChildren;
			if (codeChildren != null && codeChildren.Count > 0)
			{
				codeChildren.Insert(index, element);
				element.SetParent(this);
			}
			else if (index == 0)
			{
				AddChild(element);
			}
		}
		public virtual void AddChild(LiteElement element)
		{
			// override me.
		}
		public abstract void ReplaceChild(LiteElement oldElement, LiteElement newElement);
		/// <summary>
		/// Stores the parent link without adding this element to any of the parent's lists; callers
		/// do that part themselves.
		/// </summary>
		public void SetParent(IElement parent)
		{
			_Parent = parent;
		}
		void IElementModifier.SetName(string name)
		{
			Name = name;
		}
		void IElementModifier.InsertChild(int index, IElement child)
		{
			InsertChild(index, child);
		}
		public abstract void AddLocation(SourceFile file, TextRange range, TextRange nameRange);
		public abstract void RemoveLocation(SourceFile file);
		public abstract void RemoveLocationAt(int index);
		/// <summary>
		/// Starts at the parent, never at this element, and returns the nearest ancestor whose
		/// ElementType equals type or any entry in types.
		/// </summary>
		public IElement GetParent(LanguageElementType type, params LanguageElementType[] types)
		{
			for (IElement element = Parent; element != null; element = element.Parent)
			{
				if (element.ElementType == type)
					return element;

				int count = types.Length;
				for (int i = 0; i < count; i++)
				{
					if (element.ElementType == types[i])
						return element;
				}
			}
			return null;
		}
		/// <summary>
		/// Recurses through the parent's own method, so the nearest statement or variable ancestor
		/// is returned, never this element itself.
		/// </summary>
		public IElement GetParentStatementOrVariable()
		{
			IElement parent = Parent;
			if (parent == null)
				return null;

			if (parent is IStatement || parent is IBaseVariable)
				return parent;

			return parent.GetParentStatementOrVariable();
		}
		/// <summary>
		/// Depth-first, pre-order search: each child's name is compared before its subtree is
		/// searched, and the first match wins.
		/// </summary>
		public IElement FindChildByName(string name)
		{
			IEnumerable<IElement> children = AllChildren;
			if (children == null)
				return null;

			foreach (IElement child in children)
			{
				if (child != null)
				{
					if (child.Name == name)
						return child;

					IElement member = child.FindChildByName(name);
					if (member != null)
						return member;
				}
			}
			return null;
		}
		/// <summary>
		/// Walks only strict ancestors, so an element is not parented by itself.
		/// </summary>
		public bool IsParentedBy(IElement element)
		{
			for (IElement parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent == element)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Nearest IAssemblyModel ancestor, or null; InReferencedAssembly depends on this.
		/// </summary>
		public IAssemblyModel GetAssemblyModel()
		{
			IElement parent = Parent;
			while (parent != null && !(parent is IAssemblyModel))
				parent = parent.Parent;
			return parent as IAssemblyModel;
		}

		#endregion

		#region Publics

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void SetFakeFlag(bool isFakeNode)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual LiteElement Clone()
		{
			// override me!
			return Clone(ElementCloneOptions.Default);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual LiteElement Clone(ElementCloneOptions options)
		{
			// override me!
			return null;
		}

		#endregion

		#region Write

		/// <summary>
		/// Collection format: an int32 count, then, only when the count is non-zero, a byte
		/// collection type followed by each element's own record; a null list is written like an
		/// empty one.
		/// </summary>
		internal static void Write(BinaryWriter writer, ISerializableCollection list)
		{
			if (list == null || list.Count == 0)
			{
				writer.Write(0);
				return;
			}

			int count = list.Count;
			writer.Write(count);
			// The reader uses this byte to choose which collection type to create, so it must come
			// right after the count.
			writer.Write((byte)list.CollectionType);
			foreach (object obj in list)
			{
				LiteElement element = obj as LiteElement;
				element.Write(writer);
			}
		}
		/// <summary>
		/// The type byte is what Read hands to the registry to create the matching instance.
		/// </summary>
		protected virtual void WriteElementType(LiteElement element, BinaryWriter writer)
		{
			writer.Write((byte)LiteElementRegistry.GetElementType(element));
		}
		protected void WriteElementName(LiteElement element, BinaryWriter writer)
		{
			writer.Write(element.Name);
		}
		/// <summary>
		/// Writes four int32 values in the order start line, start offset, end line, end offset,
		/// which ReadRange reads back in the same order.
		/// </summary>
		protected void WriteRange(BinaryWriter writer, TextRange range)
		{
			writer.Write(range.Start.Line);
			writer.Write(range.Start.Offset);
			writer.Write(range.End.Line);
			writer.Write(range.End.Offset);
		}
		protected void WriteRanges(BinaryWriter writer, TextRangeCollection ranges)
		{
			int count = (ranges != null) ? ranges.Count : 0;
			writer.Write(count);
			for (int i = 0; i < count; i++)
				WriteRange(writer, ranges[i]);
		}
		/// <summary>
		/// Files can be written only through a LiteDataWriter; with a plain BinaryWriter nothing is
		/// written.
		/// </summary>
		protected void WriteFile(BinaryWriter writer, ISourceFile file)
		{
			LiteDataWriter dataWriter = writer as LiteDataWriter;
			if (dataWriter == null)
				return;

			dataWriter.WriteFile(file);
		}
		protected void WriteFiles(BinaryWriter writer, LiteSourceFileCollection files)
		{
			int count = (files != null) ? files.Count : 0;
			LiteDataWriter dataWriter = writer as LiteDataWriter;
			// Writing a zero count here keeps the stream consistent with WriteFile writing nothing
			// for a plain writer, so the reader sees an empty file list.
			if (dataWriter == null)
				count = 0;

			writer.Write(count);
			for (int i = 0; i < count; i++)
				WriteFile(writer, files[i] as ISourceFile);
		}
		public virtual void WriteData(BinaryWriter writer)
		{
			// don't write any data in Base class. Only for type and name.
		}
		/// <summary>
		/// Record layout is type byte, name string, then WriteData; overrides of WriteData must
		/// write fields in the same order their ReadData reads them.
		/// </summary>
		public virtual void Write(BinaryWriter writer)
		{
			WriteElementType(this, writer);
			WriteElementName(this, writer);
			WriteData(writer);
		}
		/// <summary>
		/// A null element is stored as a single None type byte, which Read turns back into null.
		/// </summary>
		public static void Write(BinaryWriter writer, LiteElement element)
		{
			if (element == null)
			{
				writer.Write((byte)LiteElementType.None);
				return;
			}

			element.Write(writer);
		}

		#endregion

		#region Read

		private static LiteElement CreateInstance(LiteElementType elementType)
		{
			return LiteElementRegistry.CreateInstance(elementType);
		}
		private static LiteElementType ReadElementType(BinaryReader reader)
		{
			return (LiteElementType)reader.ReadByte();
		}
		protected static string ReadElementName(BinaryReader reader)
		{
			return reader.ReadString();
		}
		/// <summary>
		/// Static form that attaches each read element to the given parent; a zero count leaves the
		/// collection argument unchanged instead of setting it to an empty one.
		/// </summary>
		internal static void ReadElements<T>(ref T collection, LiteElement parent, BinaryReader reader, SourceFile parsedFile)
			where T : class, ISerializableCollection
		{
			int count = reader.ReadInt32();
			if (count == 0)
				return;

			CollectionType listType = (CollectionType)reader.ReadByte();
			collection = LiteCollectionRegistry.CreateInstance(listType, count) as T;

			for (int i = 0; i < count; i++)
			{
				LiteElement element = Read(reader, parsedFile);
				LiteElementHelper.AddElement(parent, collection, element);
			}
		}
		/// <summary>
		/// Passes no parsed file, so solid elements read this way get no file.
		/// </summary>
		protected virtual void ReadElements<T>(ref T collection, BinaryReader reader)
			where T : class, ISerializableCollection
		{
			ReadElements(ref collection, reader, null);
		}
		/// <summary>
		/// Same format as the static overload, but read elements are parented to this element and
		/// solid ones receive parsedFile.
		/// </summary>
		protected virtual void ReadElements<T>(ref T collection, BinaryReader reader, SourceFile parsedFile)
			where T : class, ISerializableCollection
		{
			int count = reader.ReadInt32();
			if (count == 0)
				return;

			CollectionType listType = (CollectionType)reader.ReadByte();
			collection = LiteCollectionRegistry.CreateInstance(listType, count) as T;

			for (int i = 0; i < count; i++)
			{
				LiteElement element = Read(reader, parsedFile);
				LiteElementHelper.AddElement(this, collection, element);
			}
		}
		/// <summary>
		/// Reads member records with no parsed file and parents them to this element.
		/// </summary>
		protected virtual void ReadMemberElements<T>(ref T collection, BinaryReader reader)
			where T : class, ISerializableCollection
		{
			int count = reader.ReadInt32();
			if (count == 0)
				return;

			CollectionType listType = (CollectionType)reader.ReadByte();
			collection = LiteCollectionRegistry.CreateInstance(listType, count) as T;

			for (int i = 0; i < count; i++)
			{
				LiteElement element = Read(reader, null);
				LiteElementHelper.AddElement(this, collection, element);
			}
		}
		/// <summary>
		/// Returns null when the reader is not a LiteDataReader, matching WriteFile's no-op for
		/// plain writers.
		/// </summary>
		protected ISourceFile ReadFile(BinaryReader reader)
		{
			LiteDataReader dataReader = reader as LiteDataReader;
			if (dataReader == null)
				return null;

			return dataReader.ReadFile();
		}
		/// <summary>
		/// Files that read as null are dropped, so the result can hold fewer items than the stored
		/// count.
		/// </summary>
		protected LiteSourceFileCollection ReadFiles(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			LiteSourceFileCollection files = new LiteSourceFileCollection(count);
			for (int i = 0; i < count; i++)
			{
				ISourceFile file = ReadFile(reader);
				if (file != null)
					files.Add(file);
			}
			return files;
		}
		protected TextRange ReadRange(BinaryReader reader)
		{
			int line1 = reader.ReadInt32();
			int offset1 = reader.ReadInt32();
			int line2 = reader.ReadInt32();
			int offset2 = reader.ReadInt32();
			// A range stored as all zeros comes back as TextRange.Empty rather than a new
			// zero-sized range.
			if (line1 == 0 && offset1 == 0 && line2 == 0 && offset2 == 0)
				return TextRange.Empty;
			return new TextRange(line1, offset1, line2, offset2);
		}
		protected TextRangeCollection ReadRanges(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			TextRangeCollection ranges = new TextRangeCollection(count);
			for (int i = 0; i < count; i++)
			{
				TextRange range = ReadRange(reader);
				ranges.Add(range);
			}
			return ranges;
		}
		public virtual void ReadData(BinaryReader reader)
		{
			// nothing to read in base class. Type and name were read elsewhere.
		}
		/// <summary>
		/// Reads the type byte first; None ends the record with null, and otherwise the registry
		/// instance receives its name, then its file if it is a solid element, and then its own
		/// data.
		/// </summary>
		public static LiteElement Read(BinaryReader reader, SourceFile parsedFile)
		{
			LiteElementType type = ReadElementType(reader);
			if (type == LiteElementType.None)
				return null;

			LiteElement newElement = CreateInstance(type);
			// Name assignment goes through the virtual setter, which the base ignores, so only
			// subclasses that override Name keep it.
			newElement.Name = ReadElementName(reader);

			// The file is attached before ReadData runs, so subclass reads already see it.
			LiteSolidElement solidElement = newElement as LiteSolidElement;
			if (solidElement != null)
				solidElement.SetFile(parsedFile);

			newElement.ReadData(reader);

			return newElement;
		}
		public static LiteElement Read(BinaryReader reader)
		{
			return Read(reader, null);
		}

		#endregion

		#region Properties

		public virtual string Name { get { return string.Empty; } set { } }
		public IElement Parent { get { return _Parent; } }
		/// <summary>
		/// Nearest ancestor of any listed type kind; a type element never returns itself here,
		/// which IsNestedType relies on.
		/// </summary>
		public ITypeElement ParentType { get { return GetParent(LanguageElementType.Class, LanguageElementType.ManagedClass, LanguageElementType.RefClass, LanguageElementType.ValueClass, LanguageElementType.InterfaceClass, LanguageElementType.Interface, LanguageElementType.ManagedStruct, LanguageElementType.RefStruct, LanguageElementType.ValueStruct, LanguageElementType.Enum, LanguageElementType.Delegate, LanguageElementType.Struct, LanguageElementType.Union, LanguageElementType.InterfaceStruct) as ITypeElement; } }
		public IEventElement ParentEvent { get { return GetParent(LanguageElementType.Event) as IEventElement; } }
		public IMemberElement ParentMember { get { return GetParent(LanguageElementType.Method, LanguageElementType.Property, LanguageElementType.Event) as IMemberElement; } }
		public IMethodElement ParentMethod { get { return GetParent(LanguageElementType.Method) as IMethodElement; } }
		public IPropertyElement ParentProperty { get { return GetParent(LanguageElementType.Property) as IPropertyElement; } }
		public INamespaceElement ParentNamespace { get { return GetParent(LanguageElementType.Namespace) as INamespaceElement; } }
		/// <summary>
		/// Unlike the other Parent properties, this returns the element itself when it is a method
		/// or accessor.
		/// </summary>
		public IElement ParentMethodOrAccessor { get { return (ElementType == LanguageElementType.Method || ElementType == LanguageElementType.PropertyAccessorGet || ElementType == LanguageElementType.PropertyAccessorSet || ElementType == LanguageElementType.EventAdd || ElementType == LanguageElementType.EventRemove || ElementType == LanguageElementType.EventRaise) ? this : GetParent(LanguageElementType.Method, LanguageElementType.PropertyAccessorGet, LanguageElementType.PropertyAccessorSet, LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise); } }
		/// <summary>
		/// Tries enclosing method, then property, then event, so a method inside a property's scope
		/// is preferred over the property.
		/// </summary>
		public IElement ParentMethodOrPropertyOrEvent { get { IElement parent = ParentMethod; if (parent != null) return parent; parent = ParentProperty; if (parent != null) return parent; return ParentEvent; } }
		/// <summary>
		/// Uses a Project ancestor if one exists, otherwise the project of an enclosing source
		/// file, otherwise null.
		/// </summary>
		public IProjectElement Project
		{
			get
			{
				IProjectElement project = GetParent(LanguageElementType.Project) as IProjectElement;
				if (project != null)
					return project;

				ISourceFile file = GetParent(LanguageElementType.SourceFile) as ISourceFile;
				if (file != null)
					return file.Project;

				return null;
			}
		}
		public ISolutionElement Solution { get { IProjectElement project = Project; return (project != null) ? project.Solution : null; } }
		public IAssemblyModel AssemblyModel { get { return GetAssemblyModel(); } }

		/// <summary>
		/// Builds a new collection on each access by running a collector visitor over this element,
		/// so callers that reuse it should cache it.
		/// </summary>
		public IElementCollection Children
		{
			get
			{
				ElementCollectorVisitor visitor = new ElementCollectorVisitor();
				Accept(visitor);
				return visitor.Collection;
			}
		}
		/// <summary>
		/// Delegates to the subclass enumeration; sibling navigation and FindChildByName read this,
		/// not Children.
		/// </summary>
		public IEnumerable<IElement> AllChildren { get { return GetAllChildren(); } }
		public virtual IElementCollection CodeChildren { get { return EmptyLiteElements.EmptyIElementCollection; } }
		public virtual ISourceFileCollection Files { get { return null; } }
		public virtual ITextRangeCollection Ranges { get { return null; } }
		public abstract ISourceFile FirstFile { get; }
		public abstract TextRange FirstRange { get; }
		public virtual ITextRangeCollection NameRanges { get { return null; } }
		public abstract TextRange FirstNameRange { get; }
		public abstract LanguageElementType ElementType { get; }
		public abstract int ImageIndex { get; }
		/// <summary>
		/// Joins the parent's full name and this element's signature part with a dot, e.g. parent
		/// "NS.Cls" and part "Foo" give "NS.Cls.Foo".
		/// </summary>
		public string FullName
		{
			get
			{
				string name = GetSignaturePart();

				if (Parent == null)
					return name;

				string parentFullName = null;

				// Project and source file parents add no prefix, so names start at the namespace
				// or type level.
				if (Parent != null && !(Parent is IProjectElement) && !(Parent is ISourceFile))
					parentFullName = Parent.FullName;

				if (parentFullName == null || parentFullName.Length == 0)
					return name;

				// An unnamed expression is shown as parent name, " - " and its ToString text; an
				// unnamed fake statement takes the parent's name; other unnamed elements fall
				// through to a trailing dot.
				if (string.IsNullOrEmpty(name))
				{
					if (this is IExpression)
						return parentFullName + " - " + ToString();
					if (this is IFakeStatement)
						return parentFullName;
				}

				return parentFullName + "." + name;
			}
		}
		/// <summary>
		/// Prefixes FullName with the project's root namespace when there is one, e.g. root "MyApp"
		/// and "NS.Cls" give "MyApp.NS.Cls"; an empty full name becomes just "MyApp".
		/// </summary>
		public string RootNamespaceFullName
		{
			get
			{
				string fullName = FullName;
				IProjectElement p = Project;

				if (p == null)
					return fullName;

				if (p.HasRootNamespace)
				{
					if (fullName == null || fullName.Length == 0)
						fullName = p.RootNamespace;
					else
						fullName = string.Format("{0}.{1}", p.RootNamespace, fullName);
				}

				return fullName;
			}
		}
		/// <summary>
		/// Virtual so subclasses can supply siblings from their own storage instead of scanning the
		/// parent.
		/// </summary>
		public virtual IElement NextSibling { get { return GetNextSibling(); } }
		public virtual IElement PreviousSibling { get { return GetPreviousSibling(); } }
		[Description("True if this language element connects to the previous statement or preprocessor directive (e.g., catch, finally, #if, #elif, #warning, etc.).")]
		[DefaultValue(false), Category("Family")]
		public virtual bool CompletesPrevious { get { return false; } }
		/// <summary>
		/// True whenever any ancestor is an assembly model; ToLanguageElement chooses its
		/// conversion path by this.
		/// </summary>
		public bool InReferencedAssembly { get { return AssemblyModel != null; } }
		public bool IsMember { get { return (this is IMemberElement && !(this is ITypeElement)); } }
		public bool IsNestedType { get { return this is ITypeElement && ParentType != null; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsFakeNode { get { return false; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsTypeDeclaration { get { return false; } }

		#endregion

		#region Implicit Impl

		void IElementModifier.ReplaceChild(IElement oldNode, IElement newNode)
		{
			ReplaceChild(oldNode as LiteElement, newNode as LiteElement);
		}
		void IElementModifier.SetFakeNode(bool isFakeNode)
		{
			SetFakeFlag(isFakeNode);
		}

		#endregion
	}

	[Serializable]
	sealed partial class LiteElementHelper
	{
		#region Ctors / Dtors

		/// <summary>
		/// This class cannot be instantiated.
		/// </summary>
		private LiteElementHelper()
		{

		}

		#endregion

		/// <summary>
		/// Sets the parent before adding, so list code that inspects Parent sees the new value; any
		/// null argument makes the call a no-op.
		/// </summary>
		public static void AddElement(LiteElement parent, System.Collections.IList list, LiteElement element)
		{
			if (parent == null || list == null || element == null)
				return;

			element.SetParent(parent);
			list.Add(element);
		}

		public static void AddElements(LiteElement parent, System.Collections.IList list, LiteElementCollection elements)
		{
			if (parent == null || list == null || elements == null)
				return;

			int count = elements.Count;
			for (int i = 0; i < count; i++)
				AddElement(parent, list, elements[i]);
		}

		public static void AddElements(LiteElement parent, System.Collections.IList list, NodeList elements)
		{
			if (parent == null || list == null || elements == null)
				return;

			int count = elements.Count;
			for (int i = 0; i < count; i++)
				AddElement(parent, list, elements[i] as LiteElement);
		}

		/// <summary>
		/// Detaches the parent only when the element was found and removed.
		/// </summary>
		public static void RemoveElement(LiteElementCollection list, LiteElement element)
		{
			if (list == null || element == null)
				return;

			int index = list.IndexOf(element);
			if (index < 0)
				return;

			list.RemoveAt(index);
			element.SetParent(null);
		}

		public static void RemoveElement(NodeList list, LiteElement element)
		{
			if (list == null || element == null)
				return;

			int index = list.IndexOf(element);
			if (index < 0)
				return;

			list.RemoveAt(index);
			element.SetParent(null);
		}

		/// <summary>
		/// Parent is set even if the list then rejects the index, since the link is assigned before
		/// Insert.
		/// </summary>
		public static void InsertElement(LiteElement parent, System.Collections.IList list, int index, LiteElement element)
		{
			if (parent == null || list == null || element == null)
				return;

			element.SetParent(parent);
			list.Insert(index, element);
		}

		public static bool Contains(LiteElementCollection list, LiteElement element)
		{
			if (list == null || element == null)
				return false;

			return list.IndexOf(element) >= 0;
		}

		public static bool Contains(NodeList list, LiteElement element)
		{
			if (list == null || element == null)
				return false;

			return list.IndexOf(element) >= 0;
		}

		/// <summary>
		/// Keeps the position: the new element goes to the old one's index and takes its parent,
		/// and the old element is detached; a null newElement turns this into a plain removal.
		/// </summary>
		public static void Replace(LiteElementCollection list, LiteElement oldElement, LiteElement newElement)
		{
			if (list == null || oldElement == null)
				return;

			int index = list.IndexOf(oldElement);
			if (index < 0)
				return;

			list.RemoveAt(index);

			// The parent is read from oldElement before its own link is cleared below, so the
			// order of these steps matters.
			if (newElement != null)
			{
				list.Insert(index, newElement);
				newElement.SetParent(oldElement.Parent);
			}

			oldElement.SetParent(null);
		}

		public static void Replace(NodeList list, LiteElement oldElement, LiteElement newElement)
		{
			if (list == null || oldElement == null)
				return;

			int index = list.IndexOf(oldElement);
			if (index < 0)
				return;

			list.RemoveAt(index);

			if (newElement != null)
			{
				list.Insert(index, newElement);
				newElement.SetParent(oldElement.Parent);
			}

			oldElement.SetParent(null);
		}

		/// <summary>
		/// Tests one bit by position, e.g. flag 0x0008 and bit 3 give true, and bit 2 gives false.
		/// </summary>
		public static bool BitIsSet(ushort flag, byte bit)
		{
			return ((flag & (1 << bit)) > 0);
		}

		/// <summary>
		/// Sets or clears one bit in place, e.g. flag 5 (binary 101) with bit 0 and false becomes
		/// 4, and with bit 1 and true becomes 7.
		/// </summary>
		public static void ChangeBit(ref ushort flag, byte bit, bool value)
		{
			if (value)
				flag = (ushort)(flag | (1 << bit));
			else
				flag = (ushort)(flag & ~(1 << bit));
		}

		public static bool BitIsSet(byte flag, byte bit)
		{
			return ((flag & (1 << bit)) > 0);
		}

		public static void ChangeBit(ref byte flag, byte bit, bool value)
		{
			if (value)
				flag = (byte)(flag | (1 << bit));
			else
				flag = (byte)(flag & ~(1 << bit));
		}
	}
}
