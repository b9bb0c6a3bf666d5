/*
 * Extension methods that move the current item of a CollectionViewSource's view, doing nothing
 * when the source or its View is null. SelectRelative steps from the current position and clamps
 * to the last or first item when the step runs past either end. SelectFirst and SelectLast jump
 * directly to the ends.
 */
using System.Windows.Data;
using System.Windows.Media.TextFormatting;

namespace DevExpress.IntelliRush.Core
{
    public static class CommonExtensions
    {
        /// <summary>
        /// The sign of the offset chooses the clamp: zero or positive clamps to the last item,
        /// negative to the first. Example: at position 3 of 5 items, +4 targets 7, the move fails
        /// and item 4 becomes current. With nothing current, CurrentPosition is -1, so +1 selects
        /// item 0.
        /// </summary>
        public static void SelectRelative(this CollectionViewSource collectionViewSource, int relativeIndex)
        {
            if(collectionViewSource != null && collectionViewSource.View != null)
            {
                int index = collectionViewSource.View.CurrentPosition + relativeIndex;
                if(relativeIndex >= 0)
                {
                    // MoveCurrentToPosition can return false or throw for a position outside the
                    // view; both outcomes fall back to the same end item.
                    try
                    {
                        if (!collectionViewSource.View.MoveCurrentToPosition(index))
                        {
                            collectionViewSource.View.MoveCurrentToLast();
                        }
                    }
                    catch
                    {
                        collectionViewSource.View.MoveCurrentToLast();
                    }
                }
                else
                {
                    try
                    {
                        if (!collectionViewSource.View.MoveCurrentToPosition(index))
                        {
                            collectionViewSource.View.MoveCurrentToFirst();
                        }
                    }
                    catch
                    {
                        collectionViewSource.View.MoveCurrentToFirst();
                    }
                }
                
            }
        }

        public static void SelectFirst(this CollectionViewSource collectionViewSource)
        {
            if (collectionViewSource != null && collectionViewSource.View != null)
            {
                collectionViewSource.View.MoveCurrentToFirst();
            }
        }

        public static void SelectLast(this CollectionViewSource collectionViewSource)
        {
            if (collectionViewSource != null && collectionViewSource.View != null)
            {
                collectionViewSource.View.MoveCurrentToLast();
            }
        }

    }
}
