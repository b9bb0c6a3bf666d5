/*
 * Holds one product's state for the installer UI. The name, display name, image, registration and
 * disabled state are fixed by the constructor and only readable afterwards. Selection, update
 * flag, install state, description, size, contents and a free tag stay settable for callers to
 * fill in later. The constructor looks up the display name and image in the DevSollaLor tables,
 * keyed by the product name.
 */
using System.Drawing;

namespace InstallerWPFUI
{
    public class DxProduct
    {
        private string name;
        private string displayName;
        private bool isChecked;
        /// <summary>
        /// Nullable, so a third value (null) can stand apart from known true or false.
        /// </summary>
        private bool? isRegistered;
        private bool isDisabled;
        private bool? isInstalled;
        private string disabledMessage;
        private string description;
        private string[] includes;
        private string size;
        /// <summary>
        /// Opaque per-product slot for callers; nothing in this class reads it.
        /// </summary>
        private object tag;
        private Bitmap bitmap;
        private bool update;
        public bool Update
        {
            get
            {
                return update;
            }
            set
            {
                update = value;
            }
        }
        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
        }
        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        public string[] Includes
        {
            get
            {
                return includes;
            }
            set
            {
                includes = value;
            }
        }
        public string Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }
        public Bitmap Bitmap
        {
            get
            {
                return bitmap;
            }
        }
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
            }
        }
        public bool IsDisabled
        {
            get
            {
                return isDisabled;
            }
        }
        public string DisabledMessage
        {
            get
            {
                return disabledMessage;
            }
        }
        public bool? IsRegistered
        {
            get
            {
                return isRegistered;
            }
        }
        public bool? IsInstalled
        {
            get
            {
                return isInstalled;
            }
            set
            {
                isInstalled = value;
            }
        }
        /// <summary>
        /// Resolves display data by exact key lookup on name, so a name missing from the tables
        /// still yields a usable product rather than an exception.
        /// </summary>
        public DxProduct(string name, bool? isRegistered, bool isDisabled, string disabledMessage)
        {
            this.name = name;

            if (DevSollaLor.ProductDisplayNames.ContainsKey(name))
            {
                this.displayName = DevSollaLor.ProductDisplayNames[name];
            }
            else
            {
                // Fallback display text: a name "X" with no entry in the table shows as "(tmp)X".
                this.displayName = "(tmp)" + name;
            }

            // No fallback image; without an entry, Bitmap stays null and consumers must handle
            // that.
            if (DevSollaLor.ProductWithImages.ContainsKey(name))
            {
                this.bitmap = DevSollaLor.ProductWithImages[name];
            }

            this.isDisabled = isDisabled;
            this.isRegistered = isRegistered;
            // Install state starts unknown (null) and is only set later through IsInstalled.
            this.isInstalled = null;
            this.disabledMessage = disabledMessage;
        }
    }
}
