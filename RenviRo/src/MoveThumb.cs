/*
 * Moves a designer item on a Canvas by adding Thumb drag deltas to its Canvas.Left and Canvas.Top.
 * DragStarted caches the ContentControl from DataContext and its RotateTransform, and DragDelta
 * reuses those cached values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RenviRo
{
    public class MoveThumb : Thumb
    {
        RotateTransform rotateTransform;
        ContentControl designerItem;

        public MoveThumb()
        {
            DragStarted += new DragStartedEventHandler(this.MoveThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(this.MoveThumb_DragDelta);
        }

        void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            designerItem = this.DataContext as ContentControl;
            if (designerItem != null)
            {
                rotateTransform = designerItem.RenderTransform as RotateTransform;
            }
        }

        void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (designerItem != null)
            {
                Point dragDelta = new Point(e.HorizontalChange, e.VerticalChange);

                if (rotateTransform != null)
                {
                    // Turns the drag delta by the item's angle, e.g. at 90 degrees a drag of (10,
                    // 0) becomes (0, 10).
                    dragDelta = rotateTransform.Transform(dragDelta);
                }

                Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + dragDelta.X);
                Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + dragDelta.Y);
            }
        }
    }
}
