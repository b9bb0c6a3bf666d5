/*
 * Wraps the key bindings of one command, identified by its display command text, and derives
 * shortcut text from them. Bindings come from the constructor or from a lazy query of all CodeRush
 * key bindings whose display command matches, and the shortcut array and joined shortcut string
 * are cached on first use. Reset and Assign drop these caches so they are rebuilt; Load and Save
 * persist only the command text. TextItem carries one styled run of text so ShortcutItems can show
 * shortcuts in bold with plain " or " separators.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using System.Windows;

namespace CR_KeyMappingsWindow
{
    /// <summary>
    /// One run of text with its font weight and owning object, as produced by
    /// CommandInfo.ShortcutItems.
    /// </summary>
    public class TextItem
    {
        string _Text;
        object _Parent;
        FontWeight _FontWeight = FontWeights.Normal;

        public TextItem(string text, FontWeight fontWeight, object parent)
        {
            _Parent = parent;
            _Text = text;
            _FontWeight = fontWeight;
        }

        public FontWeight FontWeight
        {
            get { return _FontWeight; }
            set { _FontWeight = value; }
        }

        public string Text
        {
            get { return _Text; }
        }

        public object Parent
        {
            get { return _Parent; }
        }
    }
    public class CommandInfo
    {
        const string STR_Command = "Command";
        private List<ICommandKeyBinding> _Bindings;
        private string _DisplayShortcut;
        private string[] _Shortcuts;
        private string _DisplayCommand;

        /// <summary>
        /// Copies the sequence, and takes the display command from the first binding when any
        /// exist.
        /// </summary>
        public CommandInfo(IEnumerable<ICommandKeyBinding> bindings)
        {
            _Bindings = new List<ICommandKeyBinding>(bindings);
            if (_Bindings.Count > 0)
                _DisplayCommand = _Bindings[0].DisplayCommand;
        }
        public CommandInfo(string displayCommand)
        {
            _DisplayCommand = displayCommand;
        }

        /// <summary>
        /// Only the command text is read here; bindings are looked up later when first needed.
        /// </summary>
        public CommandInfo(DecoupledStorage storage, string section)
        {
            Load(storage, section);
        }

        /// <summary>
        /// Matches on the stored command text field rather than the DisplayCommand property, so the
        /// lookup does not pass back through that property.
        /// </summary>
        private IEnumerable<ICommandKeyBinding> GetBindings()
        {
            return
                CodeRush.Key.GetAllBindings(
                    delegate(ICommandKeyBinding binding)
                    {
                        return binding.DisplayCommand == _DisplayCommand;
                    }
                );
        }

        /// <summary>
        /// A non-empty list is cached, but an empty one is not, so for a command with no bindings
        /// each access queries CodeRush again.
        /// </summary>
        protected List<ICommandKeyBinding> Bindings
        {
            get
            {
                if (_Bindings != null && _Bindings.Count > 0)
                    return _Bindings;
                _Bindings = new List<ICommandKeyBinding>(GetBindings());
                return _Bindings;
            }
        }
        /// <summary>
        /// Reading this may trigger a binding lookup through DisplayCommand.
        /// </summary>
        protected bool Valid
        {
            get { return !string.IsNullOrEmpty(DisplayCommand); }
        }

        /// <summary>
        /// Drops cached shortcuts and bindings but keeps the command text, so the next read queries
        /// the current bindings for the same command.
        /// </summary>
        public virtual void Reset()
        {
            _DisplayShortcut = null;
            _Shortcuts = null;
            _Bindings = null;
        }

        public virtual void Load(DecoupledStorage storage, string section)
        {
            if (storage == null || string.IsNullOrEmpty(section))
                return;
            _DisplayCommand = storage.ReadString(section, STR_Command, "");
        }

        public virtual void Save(DecoupledStorage storage, string section)
        {
            if (storage == null || string.IsNullOrEmpty(section))
                return;
            storage.WriteString(section, STR_Command, DisplayCommand);
        }

        /// <summary>
        /// Collects each binding's display shortcut, skipping empty ones and duplicates while
        /// keeping first-seen order: shortcuts "Ctrl+A", "", "Ctrl+A", "Alt+B" give ["Ctrl+A",
        /// "Alt+B"]. Null when there are no bindings; a non-empty result is cached until Reset or
        /// Assign.
        /// </summary>
        public string[] Shortcuts
        {
            get
            {
                if (_Shortcuts != null && _Shortcuts.Length != 0)
                    return _Shortcuts;
                if (Bindings.Count == 0)
                    return null;
                List<string> list = new List<string>();
                string item = Bindings[0].DisplayShortcut;
                if (!string.IsNullOrEmpty(item))
                    list.Add(item);
                if (Bindings.Count > 1)
                {
                    for (int i = 1; i < _Bindings.Count; i++)
                    {
                        item = Bindings[i].DisplayShortcut;
                        if (!String.IsNullOrEmpty(item) && !list.Contains(item))
                            list.Add(item);
                    }
                }
                _Shortcuts = list.ToArray();
                return _Shortcuts;
            }
        }

        /// <summary>
        /// Joins the shortcuts with "   or   ", e.g. "Ctrl+A   or   Alt+B", and caches the text;
        /// with no shortcuts it returns an empty string, which is not cached.
        /// </summary>
        [System.ComponentModel.Description("Gets binded Shortcut.")]
        [System.ComponentModel.Category("Action Key")]
        public string Shortcut
        {
            get
            {
                if (!String.IsNullOrEmpty(_DisplayShortcut))
                    return _DisplayShortcut;
                string[] shortcuts = Shortcuts;
                if ( shortcuts == null || shortcuts.Length == 0)
                    return "";
                _DisplayShortcut = shortcuts[0];
                if (!String.IsNullOrEmpty(_DisplayShortcut) && shortcuts.Length > 1)
                {
                    for (int i = 1; i < shortcuts.Length; i++)
                    {
                        if (string.IsNullOrEmpty(shortcuts[i]))
                            continue;
                        _DisplayShortcut = _DisplayShortcut + "   or   " + shortcuts[i];
                    }
                }
                return _DisplayShortcut;
            }

        }

        /// <summary>
        /// Yields bold and plain items alternately: two shortcuts give bold "Ctrl+A", plain " or ",
        /// bold "Alt+B". Nothing is yielded when there is no first shortcut.
        /// </summary>
        public IEnumerable<TextItem> ShortcutItems
        {
            get
            {
                string[] shortcuts = Shortcuts;
                if (shortcuts == null || shortcuts.Length == 0 || string.IsNullOrEmpty(shortcuts[0]))
                    yield break;
                yield return new TextItem(shortcuts[0], FontWeights.Bold, this);
                if (shortcuts.Length > 1)
                {
                    for (int i = 1; i < shortcuts.Length; i++)
                    {
                        if (string.IsNullOrEmpty(shortcuts[i]))
                            continue;
                        yield return new TextItem(" or ", FontWeights.Normal, this);
                        yield return new TextItem(shortcuts[i], FontWeights.Bold, this);
                    }
                }
            }
        }

        /// <summary>
        /// Takes over the other node's bindings, which triggers its lazy lookup, and clears all
        /// cached text including the command, so DisplayCommand is next taken from the first copied
        /// binding.
        /// </summary>
        public virtual void Assign(CommandInfo shortcutNode)
        {
            if (_Bindings == null)
                _Bindings = new List<ICommandKeyBinding>();
            _Bindings.Clear();
            _Bindings.AddRange(shortcutNode.Bindings);
            _DisplayShortcut = null;
            _Shortcuts = null;
            _DisplayCommand = null;
        }


        /// <summary>
        /// Falls back to the first binding's command when the text is empty and caches it; returns
        /// an empty string when there are no bindings.
        /// </summary>
        [System.ComponentModel.Description("Gets binded Command.")]
        [System.ComponentModel.Category("Action Key")]
        public string DisplayCommand
        {
            get
            {
                if (string.IsNullOrEmpty(_DisplayCommand))
                {
                    if (Bindings.Count == 0)
                        return "";
                    _DisplayCommand = Bindings[0].DisplayCommand;
                }
                return _DisplayCommand;
            }
        }
    }
}
