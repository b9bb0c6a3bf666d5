/*
 * Pairs a resource key with the file that defines it, and round-trips that pair through a
 * "key?file" string: SubMenuIndex builds the string and ParseFromIndex reads it back. It also
 * renders the key as a StaticResource markup extension, either as it stands or after the LinkedKey
 * transform.
 */
using System;

namespace Refactor_ExtractionsXAML
{
    class ReplaceWithResourceTarget
    {
        private string _Key;
        private string _File;

        public ReplaceWithResourceTarget(string key, string file)
        {
            _Key = key;
            _File = file;
        }
        /// <summary>
        /// Wraps a key in StaticResource markup, so "Brush1" becomes "{StaticResource Brush1}",
        /// with no escaping of the key.
        /// </summary>
        private string GetStaticLink(string key)
        {
            return "{StaticResource " + key + "}";
        }
        /// <summary>
        /// Reverses SubMenuIndex: "Brush?C:\P\Dict.xaml" gives key "Brush" and file
        /// "C:\P\Dict.xaml". An empty index, or one with no '?' or more than one, gives null, so a
        /// key or path containing '?' cannot be parsed back.
        /// </summary>
        public static ReplaceWithResourceTarget ParseFromIndex(string subMenuIndex)
        {
            if (String.IsNullOrEmpty(subMenuIndex))
                return null;
            string[] arr = subMenuIndex.Split('?');
            if (arr == null || arr.Length != 2)
                return null;
            return new ReplaceWithResourceTarget(arr[0], arr[1]);
        }
        #region Public

        public string File
        {
            get { return _File; }
            set
            {
                _File = value;
            }
        }
        /// <summary>
        /// Drops the directory, so "C:\P\Themes\Dict.xaml" gives "Dict.xaml". An empty or null File
        /// gives an empty string.
        /// </summary>
        public string ShortFile
        {
            get
            {
                if (String.IsNullOrEmpty(File))
                    return String.Empty;
                return System.IO.Path.GetFileName(File);
            }
        }
        public string Key
        {
            get { return _Key; }
            set
            {
                _Key = value;
            }
        }
        public string StaticKey
        {
            get { return GetStaticLink(Key); }
        }
        /// <summary>
        /// Applies the StaticResource wrapping to LinkedKey rather than to the raw Key.
        /// </summary>
        public string StaticLinkedKey
        {
            get { return GetStaticLink(LinkedKey); }
        }
        public string LinkedKey
        {
            get { return DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(Key); }
        }
        public string SubMenuIndex
        {
            get
            {
                return Key + @"?" + File;
            }
        }
        #endregion Public
    }
}
