/*
 * Models a multi-step setup wizard that is read from an embedded XML script. The script holds an
 * ordered list of options, one per wizard page, and a cursor that Next and Previous move to pick
 * the active page. Each option offers three actions plus a skip action, and its runtime Decision,
 * which is never serialized, selects which action's command applies. One shared XmlSerializer
 * handles loading from resources, saving to a file and writing to a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
    public class SetupAction {
        public string ButtonText { get; set; }
        public string Command { get; set; }
        public string HintText { get; set; }
    }

    public class SetupOption {
        public string Title { get; set; }
        public string StepName { get; set; }
        public string Image { get; set; }
        public string Image2 { get; set; }
        public string Image3 { get; set; }
        public string Hint { get; set; }
        public string Description { get; set; }
        public SetupAction Action1 { get; set; }
        public SetupAction Action2 { get; set; }
        public SetupAction Action3 { get; set; }
        public SetupAction Skip { get; set; }
        public string LearnMoreLink { get; set; }
        public string OptionsContainerAssemblyName { get; set; }
        public string OptionsContainerTypeName { get; set; }
        public string OptionsContainerPropertyName { get; set; }
        [XmlIgnore]
        public Decision Decision { get; set; }

        /// <summary>
        /// Maps the chosen Decision to that action's Command; any other Decision value, such as an
        /// undecided page, yields an empty string.
        /// </summary>
        public string GetCommand() {
            switch (this.Decision) {
                case Decision.Action1:  return Action1.Command;
                case Decision.Action2:  return Action2.Command;
                case Decision.Action3:  return Action3.Command;
                case Decision.Skip:     return Skip.Command;
                default: return String.Empty;
            }
        } 

        [XmlIgnore]
        public string CommandText {
            get { return GetCommand(); }
            set { }
        }
        /// <summary>
        /// Creating all four actions up front lets GetCommand dereference them on an option that
        /// was built but never filled in.
        /// </summary>
        public SetupOption() {
            Action1 = new SetupAction();
            Action2 = new SetupAction();
            Action3 = new SetupAction();
            Skip = new SetupAction();
        }
    }

    public class SetupScript {
        List<SetupOption> setupOptions = new List<SetupOption>();
        public List<SetupOption> SetupOptions { 
            get { return setupOptions; }
            set { setupOptions = value; }
        }
       
        /// <summary>
        /// Cursor into setupOptions; nothing clamps it, so it may move outside the list.
        /// </summary>
        int selectedIndex = 0;

        private static XmlSerializer xmlSerializer;

        public SetupOption ActivePage {
            get {
                // Out-of-range cursor gives null rather than throwing, e.g. with 3 options, three
                // calls to Next from 0 reach index 3 and return null, and one Previous returns
                // option 2 again.
                if (selectedIndex >=0 && selectedIndex < setupOptions.Count)
                    return setupOptions[selectedIndex];
                return null;
            }
        }

        public bool AtStart { 
            get {
                // True only at index 0; after Previous from the start the index is -1 and this
                // returns false.
                return selectedIndex == 0;
            }
        }

        public SetupOption Next() {
            selectedIndex++;
            return ActivePage;
        }
        public SetupOption Previous() {
            selectedIndex--;
            return ActivePage;
        }

        public static Type[] GetKnownTypes() {
            return new Type[] { typeof(SetupOption), typeof(SetupAction), typeof(SetupScript) };
        }

        public string GetAllCommands() {
            string result = string.Empty;
            foreach (SetupOption option in SetupOptions) {
                // Produces one line per option in list order, with an empty line for each option
                // lacking a matching decision.
                result += option.GetCommand() + Environment.NewLine;
            }
            return result;

        }

        public static XmlSerializer Serializer {
            get {
                // Created on first use and reused; building an XmlSerializer generates code, so
                // caching avoids repeating that cost.
                if (xmlSerializer == null) {
                    xmlSerializer = new XmlSerializer(typeof(SetupScript), GetKnownTypes());
                }
                return xmlSerializer;
            }
        }

        public static SetupScript Load(string xmlFileName) {
            SetupScript result;
            // Scripts are always read from the en_US resource folder; a missing resource fails
            // inside EmbeddedResource.Get, outside the try, so only deserialization errors get
            // wrapped.
            using (TextReader reader = new StringReader(EmbeddedResource.Get("XML.en_US." + xmlFileName)))
                try {
                    result = (SetupScript)Serializer.Deserialize(reader);
                } catch (Exception ex) {
                    throw new Exception("Error deserializing XML file.", ex);
                }
            return result;
        }

        public void Save(string savePath) {
            // File.Create overwrites any existing file at the path.
            FileStream fs = System.IO.File.Create(savePath);
            Serializer.Serialize(fs, this);
            fs.Close();
        }

        public string Serialize() {
            using (StringWriter textWriter = new StringWriter()) {
                Serializer.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }
    }
}
