/*
 * Holds one remembered file path. The constructor splits the path into name and extension,
 * classifies it as a project, a solution or a plain file, and stamps the current time as its
 * access time. The capital letters of the name are kept as a string. Three regex match collections
 * can be assigned to it and stay null until then. Existence is unknown until CheckExistence runs,
 * so Exists reads false before that.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using DevExpress.CodeRush.Core;

namespace CR_RecentFiles
{
    public class FileItem
    {
        string _FullName;
        string _Name;
        string _Extension;
        FileType _Type;
        DateTime _AccessTime;
        bool _Visible;
        MatchCollection _NameMatchColl;
        MatchCollection _NameUpperCaseMatchColl;
        MatchCollection _ExtMatchColl;
        bool _Exists;
        string _UpperCaseLetters;

        /// <summary>
        /// fileName must not be null, because Path.GetExtension then returns null and the Replace
        /// call fails. Removing every dot turns ".cs" into "cs". The project test is case-sensitive
        /// and accepts any extension containing "csproj", while the solution test needs exactly
        /// "sln".
        /// </summary>
        public FileItem(string fileName)
        {
            _AccessTime = DateTime.Now;
            _FullName = fileName;
            _Name = Path.GetFileNameWithoutExtension(fileName);
            _Extension = Path.GetExtension(fileName);
            _Extension = _Extension.Replace(".", "");
            _UpperCaseLetters = GetUpperCaseLetters(_Name);

            if (_Extension.IndexOf("csproj") >= 0)
                _Type = FileType.ntProject;
            else if (_Extension == "sln")
                _Type = FileType.ntSolution;
            else
                _Type = FileType.ntFile;
        }

        /// <summary>
        /// Collects the uppercase letters in order, so "FileItemFilter" gives "FIF". Null or empty
        /// text gives an empty string.
        /// </summary>
        string GetUpperCaseLetters(string text)
        {
            string upperCaseLetters = string.Empty;

            if (CodeRush.StrUtil.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i]; ;
                if (char.IsLetter(c) && char.IsUpper(c))
                {
                    upperCaseLetters += c.ToString();
                }
            }
            return upperCaseLetters;
        }


        /// <summary>
        /// A path counts as a network path only when it starts with two backslashes, as a UNC path
        /// like \\server\share does. Null or empty input gives false.
        /// </summary>
        public static bool IsNetworkPath(string path)
        {
            if (path == null || path.Length == 0)
                return false;

            return path.StartsWith(@"\\");
        }

        /// <summary>
        /// Network files are taken as existing without touching the disk, so a file missing from a
        /// share still reports true.
        /// </summary>
        public void CheckExistence()
        {
            if (!IsNetworkFile)
                _Exists =  File.Exists(FullName);
            else
                _Exists = true;
        }

        public bool IsNetworkFile
        {
          get
          {
              return IsNetworkPath(FullName);
          }
        }


        public string FullName
        {
            get { return _FullName; }
        }

        public FileType Type
        {
            get { return _Type; }
        }

        public DateTime AccessTime
        {
            get { return _AccessTime; }
            set
            {
                if (_AccessTime == value) return;
                _AccessTime = value;
            }
        }

        public string Name
        {
            get { return _Name; }
        }

        public string Extension
        {
            get { return _Extension; }
        }

        public bool Visible
        {
          get { return _Visible; }
          set
          {
              if (_Visible == value) return;
              _Visible = value;
          }
        }

        public MatchCollection NameMatchColl
        {
            get { return _NameMatchColl; }
            set
            {
                if (_NameMatchColl == value) return;
                _NameMatchColl = value;
            }
        }

        public MatchCollection NameUpperCaseMatchColl
        {
            get { return _NameUpperCaseMatchColl; }
            set
            {
                if (_NameUpperCaseMatchColl == value) return;
                _NameUpperCaseMatchColl = value;
            }
        }


        public MatchCollection ExtMatchColl
        {
            get { return _ExtMatchColl; }
            set
            {
                if (_ExtMatchColl == value) return;
                _ExtMatchColl = value;
            }
        }

        public bool Exists
        {
            get { return _Exists; }
        }

        public string UpperCaseLetters
        {
            get { return _UpperCaseLetters; }
        }

    }
}
