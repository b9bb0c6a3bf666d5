/*
 * Declares the unit choices for metafiles: pixel, millimeter, inch or GdiCompatable.
 */
using System.Windows;


namespace DevExpress.XamlTools.Common.ReaderWmf {
    public enum MetafileUnits { Pixel, Millimeter, Inch, GdiCompatable }
}
