/*
 * Owns the single active menu manager and its registry of live menu objects. StartMenuManager
 * creates and initializes the manager once, using the DTE object from the shell, and
 * StopMenuManager flags shutdown and clears it. Each MenuObject adds itself to a table keyed by
 * its hash code when initialized and removes itself when disposed. Lookups and sweeps drop entries
 * whose objects are no longer alive. One lock on that table guards every access to it.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;


namespace DevExpress.CodeRush.VisualStudio.Menus
{
    public abstract class MenuManager
    {
        /// <summary>
        /// Maps each MenuObject's GetHashCode() value to the object. Two objects with the same hash
        /// code cannot both be stored.
        /// </summary>
        Hashtable menuObjects = new Hashtable();
        /// <summary>
        /// Maps a bar name to a MenuBar registered by the caller; it is filled only through
        /// RegisterMenuBar.
        /// </summary>
        Dictionary<string, MenuBar> menuBars = new Dictionary<string, MenuBar>();

        protected internal abstract void Initialize( DTE applicationObject );

        /// <summary>
        /// Works on a copy of the entries, so removing keys inside the loop does not change the
        /// collection being enumerated. It empties both tables.
        /// </summary>
        private void ClearAll( bool shuttingDown )
        {
            lock (menuObjects)
            {
                DictionaryEntry[] array = new DictionaryEntry[menuObjects.Count];
                menuObjects.CopyTo(array, 0);
                foreach (DictionaryEntry entry in array)
                {
                    MenuObject obj = entry.Value as MenuObject;
                    if (obj != null)
                    {
                        // During shutdown, CleanUp runs on every stored object, even dead ones.
                        // Otherwise it runs only on objects that are still alive.
                        if (shuttingDown || obj.IsAlive)
                            obj.CleanUp();
                    }
                    menuObjects.Remove(entry.Key);
                }
                menuBars.Clear();
            }
        }

        protected internal virtual void ShutDown()
        {
            ClearAll( true );
        }

        /// <summary>
        /// If an entry already has this object's hash code, the new object is not stored. The first
        /// one registered stays.
        /// </summary>
        protected internal void AddObject(MenuObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            lock (menuObjects)
            {
                if (!menuObjects.ContainsKey(obj.GetHashCode()))
                {
                    menuObjects.Add(obj.GetHashCode(), obj);
                }
            }
        }

        /// <summary>
        /// Returns the object only if it exists and is alive. A missing or dead entry is removed,
        /// so a later lookup of the same hash code also gives null.
        /// </summary>
        protected internal MenuObject FindObject(int hashCode)
        {
            lock (menuObjects)
            {
                MenuObject obj2 = menuObjects[hashCode] as MenuObject;
                if ((obj2 != null) && obj2.IsAlive)
                {
                    return obj2;
                }
                menuObjects.Remove(hashCode);
                return null;
            }
        }

        /// <summary>
        /// Only a live object is cleaned up and removed. A dead object stays in the table until
        /// FindObject, RemoveDeadObjects or ClearAll drops it.
        /// </summary>
        protected internal void RemoveObject(MenuObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            lock (menuObjects)
            {
                if (obj.IsAlive)
                {
                    obj.CleanUp();
                    menuObjects.Remove(obj.GetHashCode());
                }
            }
        }

        /// <summary>
        /// Sweeps out entries whose value is not a MenuObject or is no longer alive, using a copied
        /// array for the same reason as ClearAll.
        /// </summary>
        protected internal void RemoveDeadObjects()
        {
            lock (menuObjects)
            {
                DictionaryEntry[] array = new DictionaryEntry[this.menuObjects.Count];
                this.menuObjects.CopyTo(array, 0);
                foreach (DictionaryEntry entry in array)
                {
                    MenuObject obj = entry.Value as MenuObject;
                    if ((obj == null) || !obj.IsAlive)
                    {
                        this.menuObjects.Remove(entry.Key);
                    }
                }
            }
        }

        public void ClearAll()
        {
            ClearAll( false );
        }

        /// <summary>
        /// Accepts either a MenuBar or a popup, from which it takes its Bar. For any other
        /// container, bar stays null and reading bar.Name throws. That exception, like any from the
        /// abstract overload, is logged with the command, the bar name and the index, and the
        /// method returns null.
        /// </summary>
        public IMenuControl CreateControlForCommand(string commandName, IMenuContainer container, int index)
        {
            string name = string.Empty;
            MenuBar bar = container as MenuBar;
            if (bar == null && container is IMenuPopup)
            {
                bar = (container as IMenuPopup).Bar;
            }
            try
            {
                name = bar.Name;
                return CreateControlForCommand(commandName, bar, index);
            }
            catch (Exception e)
            {
                Log.SendException("Can not create menu control for command: " + commandName + ", " + name + ", " + index, e);
                return null;
            }

        }

        /// <summary>
        /// Replaces any bar already registered under the same name.
        /// </summary>
        public void RegisterMenuBar(string commonBar, MenuBar menuBar)
        {
            this.menuBars[commonBar] = menuBar;
        }

        public MenuBar GetRegisteredMenuBar(string commonBar)
        {
            MenuBar registered;
            if (this.menuBars.TryGetValue(commonBar, out registered)) {
                return registered;
            }
            return null;
        }

        public abstract IMenuControl CreateControl(object ctrl);
        public abstract IMenuControl CreateControlForCommand(string commandName, MenuBar bar, int index);
        public abstract MenuBar GetBar(object bar);
        public abstract IMenuControl GetControl(object ctrl);
        public abstract MenuBarFinder GetMenuBarFinder();

        private static MenuManager activeManager;
        /// <summary>
        /// Does nothing if a manager already exists, so repeated calls keep the first manager.
        /// Otherwise it creates the Impl10 manager and initializes it with the DTE object from the
        /// shell's global service provider.
        /// </summary>
        public static void StartMenuManager()
        {
			if (activeManager != null)
				return;
			DTE applicationObject = Package.GetGlobalService( typeof( SDTE ) ) as DTE;
            activeManager = new DevExpress.CodeRush.VisualStudio.Menus.Impl10.MenuManager10();
            activeManager.Initialize( applicationObject );
        }

        public static void StopMenuManager()
        {
            if (activeManager != null)
            {
                // The flag is set before ShutDown, so Delete calls made while objects are being
                // cleaned up return early.
                IsVSShuttingDown = true;
                activeManager.ShutDown();
                // After this, ActiveManager is null, and new MenuObjects are no longer registered
                // because Initialize checks for a manager.
                activeManager = null;
            }
        }

        public abstract MenuBars Bars { get; }
        public virtual MenuBar MainMenuBar
        {
            get
            {
                // Resolved through the bar collection's VsCommonBar indexer, so it comes from the
                // active manager's MenuBarFinder.
                return this.Bars[VsCommonBar.MainMenu];
            }
        }

        public static MenuManager ActiveManager { get { return activeManager; } }
        public static bool IsVSShuttingDown { get; set; }
    }

    /// <summary>
    /// Base for anything the manager tracks. A subclass must call Initialize to be registered, and
    /// disposing the object unregisters it, which includes CleanUp if it is alive.
    /// </summary>
    public abstract class MenuObject : IDisposable
    {
        protected internal abstract void CleanUp();
        protected void Initialize()
        {
            if (MenuManager.ActiveManager != null)
            {
                MenuManager.ActiveManager.AddObject(this);
            }
        }
        protected internal abstract bool IsAlive { get; }

        void IDisposable.Dispose()
        {
            if (MenuManager.ActiveManager != null)
            {
                MenuManager.ActiveManager.RemoveObject(this);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StoredMenuButton
    {
        /// <summary>
        /// Holds the two images for a button: one for its normal state and one for its pressed
        /// state.
        /// </summary>
        public System.Drawing.Image UnpressedImage;
        public System.Drawing.Image PressedImage;
    }
}
