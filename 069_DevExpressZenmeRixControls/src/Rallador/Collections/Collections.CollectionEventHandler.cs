/*
 * Declares the handler signature for collection events carrying CollectionEventArgs.
 */
namespace DevExpress.ZenmeRix.Controls.Rallador.Collections{
    public delegate void CollectionEventHandler(object sender,CollectionEventArgs e);
}
