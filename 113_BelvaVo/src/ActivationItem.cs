/*
 * Holds one extension's activation data: its extension name, display name, description and three
 * counts for activation in code, in strings and in comments. Every value is set through the
 * constructor and can be changed later through properties. ToString supplies the display text,
 * with a placeholder when no display name was given.
 */
using DevExpress.CodeRush.Core;
using System.ComponentModel;

namespace BelvaVo {
    public class ActivationItem {
        /// <summary>
        /// Text that ToString returns in place of a null display name.
        /// </summary>
        private const string STR_NameNotSpecified = "(name not specified)";

        private string _DisplayName;
        private string _Description;
        private string _ExtensionName;
        private int _CodeActivationCount;
        private int _StringActivationCount;
        private int _CommentActivationCount;

        /// <summary>
        /// Stores each argument as given, with no checks, so null strings and negative counts are
        /// kept.
        /// </summary>
        public ActivationItem(string extensionName, string displayName, string description, int codeActivationCount, int stringActivationCount, int commentActivationCount) {
            _ExtensionName = extensionName;
            _DisplayName = displayName;
            _Description = description;
            _CodeActivationCount = codeActivationCount;
            _StringActivationCount = stringActivationCount;
            _CommentActivationCount = commentActivationCount;
        }

        public override string ToString() {
            // Only null triggers the placeholder; an empty display name is returned as an empty
            // string.
            if (_DisplayName == null)
                return STR_NameNotSpecified;
            else
                return _DisplayName;
        }
        public string DisplayName {
            get { return _DisplayName; }
            set {
                // Returns early when the value is unchanged; either way no event or notification
                // is raised.
                if (_DisplayName == value)
                    return;
                _DisplayName = value;
            }
        }

        /// <summary>
        /// The counts have no range check, so any int, including a negative one, is accepted.
        /// </summary>
        public int CodeActivationCount {
            get { return _CodeActivationCount; }
            set {
                if (_CodeActivationCount == value)
                    return;
                _CodeActivationCount = value;
            }
        }

        public int StringActivationCount {
            get { return _StringActivationCount; }
            set {
                if (_StringActivationCount == value)
                    return;
                _StringActivationCount = value;
            }
        }

        public int CommentActivationCount {
            get { return _CommentActivationCount; }
            set {
                if (_CommentActivationCount == value)
                    return;
                _CommentActivationCount = value;
            }
        }

        public string ExtensionName {
            get { return _ExtensionName; }
            set {
                // String == compares by value, so an equal but separate string instance also skips
                // the assignment.
                if (_ExtensionName == value)
                    return;
                _ExtensionName = value;
            }
        }

        public string Description {
            get { return _Description; }
            set {
                if (_Description == value)
                    return;
                _Description = value;
            }
        }
     }
}
