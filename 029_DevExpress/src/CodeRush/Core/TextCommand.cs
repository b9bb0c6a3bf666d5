/*
 * Text commands are named components that handlers in an expansion pipeline call through Execute,
 * BeforeExpand and AfterExpand events; each handler exception is logged instead of propagated. A
 * command registers itself with CodeRush.TextCommands when designer initialization ends through
 * ISupportInitialize.EndInit, which needs CommandName to be set first. TextCommandCollection keeps
 * commands in both a list and a name table that must stay in step, TextCommandFactory creates
 * commands by registered name, and TextCommandProxy stands in for a command whose real
 * implementation is demand-loaded on first use.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.CodeRush.Core.Design;
using System.Drawing.Design;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Templates;

namespace DevExpress.CodeRush.Core
{
	[DefaultEvent("Execute")]
	public class TextCommand : Component, ISupportInitialize, IFilterable, IFilterableDescription
	{
		/// <summary>
		/// GetString returns this marker unless a subclass overrides it, so callers can tell that
		/// the command produces no string.
		/// </summary>
		private const string STR_NotSupported = "#Not#Supported#";

		#region Members
		private string _Description;
		private string _CommandName;
		private bool _Participating;
		bool _Visible = true;
		string _CommandArgs = string.Empty;
		/// <summary>
		/// Read-only field; the same collection instance lives for the command's lifetime, and
		/// Execute fills its values on each call.
		/// </summary>
		readonly ParameterCollection _Parameters = new ParameterCollection();
		#endregion

		#region Constructors
		public TextCommand()
		{
		}
		public TextCommand(string args)
		{
			_CommandArgs = args;
		}
		/// <summary>
		/// Adding to the container ties the component's lifetime and disposal to that container.
		/// </summary>
		public TextCommand(IContainer container)
		{
			container.Add(this);
		}
		#endregion

		#region ISupportInitialize Members
		void ISupportInitialize.BeginInit()
		{
			BeginInit();
		}
		void ISupportInitialize.EndInit()
		{
			EndInit();
		}
		protected virtual void BeginInit()
		{
		}
		/// <summary>
		/// Runs once the designer has set properties. Commands are registered only at run time and
		/// only when they have a name, and a registration failure is logged rather than thrown.
		/// </summary>
		protected virtual void EndInit()
		{
			if (DesignMode)
				return;
			if (_CommandName == string.Empty)
				return;
			try
			{
				CodeRush.TextCommands.Register(this);
			}
			catch (Exception ex)
			{
				Log.SendException(
					string.Format("RegisterIfNeeded: Exception raised calling CodeRush.TextCommand.Register for the {0} command.",
						_CommandName), ex);
			}
		}
		protected string CommandArgs
		{
			get { return _CommandArgs; }
		}
		#endregion

		#region GetString
		/// <summary>
		/// Base returns the not-supported marker; overrides supply the text the command produces.
		/// </summary>
		public virtual string GetString() { return STR_NotSupported; }
		#endregion

		#region Events
		[Description("Occurs before the text expansion starts.")]
		public event BeforeTextExpansionEventHandler BeforeExpand;
		[Description("Occurs after the text expansion ends.")]
		public event AfterTextExpansionEventHandler AfterExpand;
		[Description("Occurs when this text command is encountered in an expansion.")]
		public event ExecuteEventHandler Execute;
		#endregion

		#region Exception Handling
		protected virtual void HandleException(string aEventName, Exception aException)
		{
			Log.SendException(string.Format("Exception thrown in a handler for the {0} event. TextCommand: {1}.",
				aEventName, _CommandName), aException);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Copies the incoming parameter values into this command's Parameters before raising
		/// Execute, so handlers can read them through the command; an exception from the copy or
		/// from a handler is logged under the name "Execute".
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void OnExecute(ExecuteTextCommandEventArgs ea)
		{
			if (Execute == null) return;

			try
			{
				_Parameters.AssignValues(ea.Parameters);
				Execute(ea);
			}
			catch (Exception ex)
			{
				HandleException("Execute", ex);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void OnBeforeExpand(BeforeTextExpansionEventArgs ea)
		{
			if (BeforeExpand == null) return;

			try
			{
				BeforeExpand(ea);
			}
			catch (Exception ex)
			{
				HandleException("BeforeExpand", ex);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void OnAfterExpand(AfterTextExpansionEventArgs ea)
		{
			if (AfterExpand == null) return;

			try
			{
				AfterExpand(ea);
			}
			catch (Exception ex)
			{
				HandleException("AfterExpand", ex);
			}
		}
		/// <summary>
		/// Matches the begin marker plus CommandName followed either by the end marker or by "(",
		/// so both the bare form and the form with arguments count; a null expansion never matches.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParticipatesInExpansion(string expansion)
		{
			if (expansion == null) return false;

			string buildingBlockToken = CodeRush.Constants.TextCommandBegin + CommandName;
			return expansion.IndexOf(buildingBlockToken + CodeRush.Constants.TextCommandEnd) >= 0 ||
				   expansion.IndexOf(buildingBlockToken + "(") >= 0;
		}
		/// <summary>
		/// True if any one expansion contains the command; a null array gives false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ParticipatesInExpansion(string[] expansions)
		{
			if (expansions == null) return false;
			for (int i = 0; i < expansions.Length; i++)
				if (ParticipatesInExpansion(expansions[i])) return true;
			return false;
		}
		#endregion

		#region Properties
		[Description("The name of this text command. This text command is referenced by this name, which can appear in templates and other expansions.")]
		public string CommandName
		{
			get { return _CommandName; }
			set { _CommandName = value; }
		}
		[Description("A brief description of the functionality provided by this text command.")]
		[Editor(typeof(TextEditor), typeof(UITypeEditor))]
		[Localizable(true)]
		public virtual string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		[Description("Determines whether this text command appears in the text command drop down.")]
		[DefaultValue(true)]
		public virtual bool Visible
		{
			get { return _Visible; }
			set { _Visible = value; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CodeRush")]
		[Description("Parameters for this text command.")]
		[Localizable(true)]
		public virtual ParameterCollection Parameters
		{
			get
			{
				return _Parameters;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool ParticipatingInExpansion
		{
			get { return _Participating; }
			set { _Participating = value; }
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			return _CommandName;
		}
		#endregion

		#region IFilterable Members

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string DisplayText
		{
			get { return CommandName; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string FilterText
		{
			get { return CommandName; }
		}

		#endregion
	}

    /// <summary>
    /// Keeps the same commands in an ordered list and in a name table. Every add or insert updates
    /// both and rejects a name already present, and both stores are created lazily on first use.
    /// </summary>
    public class TextCommandCollection : ICollection
	{
		private ArrayList ByIndex
		{
			get
			{

				if (_ByIndex == null)
				{
					_ByIndex = new ArrayList();
				}
				return _ByIndex;
			}
		}
		private Hashtable ByName
		{
			get
			{
				if (_ByName == null)
				{
					_ByName = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
				}
				return _ByName;
			}
		}

		#region members
		private ArrayList _ByIndex;
		private Hashtable _ByName;
		#endregion

		#region methods
		public int Add(TextCommand value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			// The name is captured as the key at add time; renaming the command later does not
			// move its key, so a name lookup still uses the old name.
			if (ByName.ContainsKey(value.CommandName))
			{
				throw new ArgumentException(string.Format("Collection already contains TextCommand with the name, \"{0}\"", value.CommandName), "value");
			}
			ByName.Add(value.CommandName, value);
			return ByIndex.Add(value);
		}
		public bool Contains(TextCommand value)
		{
			return ByIndex.Contains(value);
		}
		public bool Contains(string commandName)
		{
			return ByName.ContainsKey(commandName);
		}
		public void CopyTo(TextCommand[] array, int index)
		{
			ByIndex.CopyTo(array, index);
		}
		public int IndexOf(TextCommand value)
		{
			return ByIndex.IndexOf(value);
		}
		/// <summary>
		/// Looks up the command by name and returns its list position; a name with no entry gives
		/// -1.
		/// </summary>
		public int IndexOf(string name)
		{
			TextCommand command = ByName[name] as TextCommand;
			return IndexOf(command);
		}
		public void Insert(int index, TextCommand value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (ByName.ContainsKey(value.CommandName))
			{
				throw new ArgumentException(string.Format("Collection already contains TextCommand with the name, \"{0}\"", value.CommandName), "value");
			}
			ByName.Add(value.CommandName, value);
			ByIndex.Insert(index, value);
		}
		/// <summary>
		/// The name entry is removed only when it still points at this same instance, so removing a
		/// command does not drop a different command filed under that name.
		/// </summary>
		public void Remove(TextCommand value)
		{
			ByIndex.Remove(value);
			if (value != null && value.CommandName != null && ByName[value.CommandName] == value)
				ByName.Remove(value.CommandName);
		}
		/// <summary>
		/// Removes whatever command is filed under the name from both stores.
		/// </summary>
		public void Remove(string name)
		{
			TextCommand command = ByName[name] as TextCommand;
			ByIndex.Remove(command);
			ByName.Remove(name);
		}
		#endregion

		#region properties
		/// <summary>
		/// Reads the field directly so that asking for the count does not create the list.
		/// </summary>
		public int Count
		{
			get
			{
				if (_ByIndex == null)
				{
					return 0;
				}
				else
				{
					return _ByIndex.Count;
				}
			}
		}
		public TextCommand this[int index]
		{
			get
			{
				return (TextCommand)ByIndex[index];
			}
		}
		public TextCommand this[string name]
		{
			get
			{
				return (TextCommand)ByName[name];
			}
		}
		#endregion

		#region ICollection Members
		void ICollection.CopyTo(Array array, int index)
		{
			ByIndex.CopyTo(array, index);
		}
		bool ICollection.IsSynchronized
		{
			get { return false; }
		}
		object ICollection.SyncRoot
		{
			get { return this; }
		}
		#endregion

		#region IEnumerable Members
		public IEnumerator GetEnumerator()
		{
			return ByIndex.GetEnumerator();
		}
		#endregion
	}

	/// <summary>
	/// Static name-to-type registry, created on first use, from which commands are built by name.
	/// </summary>
	public abstract class TextCommandFactory
	{
		private static ClassRegistry _Registry;
		private static ClassRegistry Registry
		{
			get
			{
				if (_Registry == null)
					_Registry = new ClassRegistry();
				return _Registry;
			}
		}
		/// <summary>
		/// Any failure, including a registered type that is not a TextCommand, is logged and
		/// returns null instead of throwing.
		/// </summary>
		public static TextCommand CreateInstance(string name)
		{
			try
			{
				return (TextCommand)Registry.CreateInstance(name);
			}
			catch (Exception ex)
			{
				DevExpress.CodeRush.Diagnostics.Templates.Log.SendError("Exception raised in TextCommandFactory.CreateInstance", ex);
				return null;
			}
		}
		public static bool Contains(string name)
		{
			return Registry.Contains(name);
		}
		/// <summary>
		/// Ignores an empty name, a null type or a name already registered, so the first
		/// registration of a name wins.
		/// </summary>
		public static void Register(string name, Type commandType)
		{
			if (name == null || name == string.Empty ||
				commandType == null ||
				Registry.Contains(name)) return;
			Registry.Register(name, commandType);
		}
		/// <summary>
		/// Removing a name that is not registered does nothing.
		/// </summary>
		public static void Unregister(string name)
		{
			if (name == null || name == string.Empty ||
				!Registry.Contains(name)) return;
			Registry.Unregister(name);
		}
	}

	/// <summary>
	/// Forwards the events, Parameters and ParticipatingInExpansion to a concrete command loaded on
	/// demand; CommandName, Description and Visible stay on the proxy itself.
	/// </summary>
	[ToolboxItem(false)]
	public class TextCommandProxy : TextCommand
	{
		public TextCommandProxy() : base()
		{
		}

		public TextCommandProxy(string args) : base(args)
		{
		}

		public override void OnExecute(ExecuteTextCommandEventArgs ea)
		{
			InternalTextCommand.OnExecute(ea);
		}

		public override void OnBeforeExpand(BeforeTextExpansionEventArgs ea)
		{
			InternalTextCommand.OnBeforeExpand(ea);
		}

		public override void OnAfterExpand(AfterTextExpansionEventArgs ea)
		{
			InternalTextCommand.OnAfterExpand(ea);
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CodeRush")]
		[Description("Parameters for this text command.")]
		[Localizable(true)]
		public override ParameterCollection Parameters
		{
			get
			{
				return InternalTextCommand.Parameters;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool ParticipatingInExpansion
		{
			get { return InternalTextCommand.ParticipatingInExpansion; }
			set { InternalTextCommand.ParticipatingInExpansion = value; }
		}

		/// <summary>
		/// Asks the loader to load the package for this command name; that load must call
		/// RegisterTextCommand, otherwise DemandLoadException is thrown.
		/// </summary>
		private void DemandConcreteTextCommand()
		{
			CodeRush.LoaderEngine.Demand(DemandType.TextCommand, CommandName);
			if (_InternalTextCommand == null)
				throw new DemandLoadException(string.Format("Demand-loaded TextCommand '{0}' not set on package load.", CommandName));
		}
		/// <summary>
		/// The first use triggers the demand load; later uses return the registered command
		/// directly.
		/// </summary>
		private TextCommand InternalTextCommand
		{
			get
			{
				if (_InternalTextCommand == null)
					DemandConcreteTextCommand();
				return _InternalTextCommand;
			}
		}
		private TextCommand _InternalTextCommand;

		/// <summary>
		/// Sets the concrete command that every forwarded call uses; once set, no demand load
		/// happens.
		/// </summary>
		public void RegisterTextCommand(TextCommand textCommand)
		{
			_InternalTextCommand = textCommand;
		}
	}
}
