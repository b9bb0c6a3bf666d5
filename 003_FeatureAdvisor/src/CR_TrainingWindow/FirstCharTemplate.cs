namespace CR_TrainingWindow
{
    /// <summary>
    /// Holds one character and a flag. The constructor leaves HasOneChar false until it is set.
    /// </summary>
    public class FirstCharTemplate
    {
        private char _Ch;
        private bool _HasOneChar;
        public FirstCharTemplate(char ch)
        {
            this._Ch = ch;
        }
        public bool HasOneChar 
        { 
            get 
            { 
                return _HasOneChar; 
            } 
            set 
            {
                _HasOneChar = value;
            }
        }
    }

}
