/*
 * Copies a parsed code element's name, element type and, for methods, parameter count into plain
 * fields, so they can be read later without keeping the element. The constructor fills every field
 * once, and the properties only read them.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_Intellassist
{
    public class LanguageElementData
    {
        public LanguageElementData(LanguageElement languageElement)
        {
            _Name = languageElement.Name;
            // Anything that is not a Method keeps a parameter count of zero.
            _ParamCount = 0;
            _ElementType = languageElement.ElementType;
            _IsMethod = languageElement is Method;
            if (_IsMethod)
            {
                Method method = (Method)languageElement;
                _ParamCount = method.ParameterCount;
            }
        }
        private LanguageElementType _ElementType;
        private string _Name;
        private int _ParamCount;
        private bool _IsMethod;

        public LanguageElementType ElementType
        {
            get { return _ElementType; }
        }
        public bool IsMethod
        {
            get { return _IsMethod; }
        }
        public string Name
        {
            get { return _Name; }
        }
        
        public int ParamCount
        {
            get { return _ParamCount; }
        }
    }
}
