namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// The event handler of the <see cref="SmartTagMenu.OnHiding(object,System.EventArgs)"/>
    /// event.
    /// </summary>
    public delegate void SmartTagMenuHidingEventHandler();
}
