namespace DevExpress.SolriNex.WPFUserControls {
    /// <summary>Which part of the colour a ColorValueUserControl edits.</summary>
    public enum ColorValueChangeType {
        ChangeHue,
        ChangeIntensity
    }

    /// <summary>
    /// When a ColorValueUserControl's buttons commit the value: at every step, or once the button is released.
    /// </summary>
    public enum ValueChangeMode {
        Immediatly,
        OnRelease
    }
}
