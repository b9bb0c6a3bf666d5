/*
 * Stores dates and booleans as text in the wrapped IClientNotificationStorage and parses them back
 * on read. Dates are converted to UTC and saved as the decimal text of DateTime.ToBinary. Reads
 * fall back to a default when the text is missing or unparsable.
 */
namespace DevExpress.Notifications  
{
    using System;

    public class ClientNotificationStorageHelper
    {
        IClientNotificationStorage storage;
        public ClientNotificationStorageHelper(IClientNotificationStorage storage)
        {
            this.storage = storage;
        }
        public void SetDateTimeValueUtc(string key, DateTime dateTime)
        {
            DateTime dat = dateTime.ToUniversalTime();
            // ToBinary keeps the Utc Kind, so FromBinary on read returns a UTC value.
            long longResult = dat.ToBinary();
            storage.SetValue(key, longResult.ToString());
        }
        public DateTime GetDateTimeValueUtc(string key)
        {
            string val = storage.GetValue(key);
            if (val == null)
                return DateTime.MinValue;
            if (long.TryParse(val, out var longResult))
                return DateTime.FromBinary(longResult);
            // Missing or unparsable text reads as DateTime.MinValue.
            return DateTime.MinValue;
        }
        public void SetBoolValue(string key, bool value)
        {
            storage.SetValue(key, value.ToString());
        }
        public bool GetBoolValue(string key)
        {
            string val = storage.GetValue(key);
            if (string.IsNullOrEmpty(val))
                return false;

            if (bool.TryParse(val, out var boolResult))
                return boolResult;
            // Absent, empty or non-boolean text reads as false.
            return false;
        }
    }
}
