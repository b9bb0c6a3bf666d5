using System;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The settings of one ColorSettingGroup; each setting added gets the group as its ParentGroup.
    /// </summary>
    public class ColorSettingCollection : CollectionBase
    {
        ColorSettingGroup _Owner;

        protected override void OnValidate(object value)
        {
            if (!(value is ColorSetting))
                throw new ArgumentException("value must be a ColorSetting.", "value");
        }
        protected override void OnInsertComplete(int index, object value)
        {
            ((ColorSetting)value).SetParentGroup(_Owner);
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            ColorSetting setting = (ColorSetting)value;
            if (setting.ParentGroup == _Owner)
                setting.SetParentGroup(null);
        }
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            OnRemoveComplete(index, oldValue);
            OnInsertComplete(index, newValue);
        }
        protected override void OnClear()
        {
            foreach (ColorSetting setting in InnerList)
                if (setting.ParentGroup == _Owner)
                    setting.SetParentGroup(null);
        }

        public int Add(ColorSetting value)
        {
            return List.Add(value);
        }
        public void AddRange(ColorSetting[] values)
        {
            if (values == null)
                throw new ArgumentNullException("values");
            foreach (ColorSetting value in values)
                Add(value);
        }
        public void Remove(ColorSetting value)
        {
            List.Remove(value);
        }
        public bool Contains(ColorSetting value)
        {
            return List.Contains(value);
        }
        public int IndexOf(ColorSetting value)
        {
            return List.IndexOf(value);
        }

        public ColorSetting this[int index]
        {
            get { return (ColorSetting)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// The first setting with the name, compared without case; null when none has it.
        /// </summary>
        public ColorSetting this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                    return null;
                foreach (ColorSetting setting in InnerList)
                    if (string.Compare(setting.Name, name, true) == 0)
                        return setting;
                return null;
            }
        }

        public ColorSettingGroup Owner
        {
            get { return _Owner; }
            set
            {
                _Owner = value;
                foreach (ColorSetting setting in InnerList)
                    setting.SetParentGroup(value);
            }
        }
    }
}
