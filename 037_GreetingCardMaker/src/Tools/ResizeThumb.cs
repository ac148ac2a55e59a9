/*
 * Resizes a possibly rotated canvas item from the edge or corner the thumb is aligned to.
 * DragStarted takes the item from DataContext, stores its starting size and position, converts its
 * rotation to radians and shows a SizeAdorner on the parent canvas. DragDelta changes Height/Width
 * and corrects Canvas.Left/Top for rotation about RenderTransformOrigin. DragCompleted removes the
 * adorner and pushes the starting geometry onto C.OperatingProcessesStack. State passes between
 * the handlers through the fields, so DragStarted must run first.
 */
using GreetingCardMaker.Tools.Adorners;
using GreetingCardMaker.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace GreetingCardMaker.Tools
{
    public class ResizeThumb : Thumb
    {
        private RotateTransform rotateTransform;
        /// <summary>
        /// Rotation in radians, captured once per drag; 0 when the item has no RotateTransform.
        /// </summary>
        private double angle;
        private Adorner adorner;
        /// <summary>
        /// RenderTransformOrigin as fractions of the item's size, such as (0.5, 0.5) for the
        /// centre; it weights the position corrections.
        /// </summary>
        private Point transformOrigin;
        private ContentControl designerItem;
        private Canvas canvas;
        private double Initial_Height;
        private double Initial_Width;
        private double InitialPosition_CanvasLeft;
        private double InitialPosition_CanvasTop;

        public ResizeThumb()
        {
            DragStarted += new DragStartedEventHandler(this.ResizeThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(this.ResizeThumb_DragCompleted);
        }

        /// <summary>
        /// Event Drag Started
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            designerItem = DataContext as ContentControl;
            Initial_Height = designerItem.Height;
            Initial_Width = designerItem.Width;

            // Initial Position
            InitialPosition_CanvasLeft = Canvas.GetLeft(designerItem);
            InitialPosition_CanvasTop = Canvas.GetTop(designerItem);

            if (designerItem != null)
            {
                // If the item's visual parent is not a Canvas, the angle and origin are not
                // refreshed and no adorner is created. That drag is then not recorded.
                canvas = VisualTreeHelper.GetParent(designerItem) as Canvas;

                if (canvas != null)
                {
                    transformOrigin = this.designerItem.RenderTransformOrigin;
                    rotateTransform = designerItem.RenderTransform as RotateTransform;
                    if (rotateTransform != null)
                    {
                        // Converts degrees to radians for Math.Sin and Math.Cos, so 90 becomes
                        // about 1.5708.
                        angle = rotateTransform.Angle * Math.PI / 180.0;
                    }
                    else
                    {
                        angle = 0.0d;
                    }

                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(canvas);
                    if (adornerLayer != null)
                    {
                        adorner = new SizeAdorner(designerItem);
                        adornerLayer.Add(adorner);
                    }
                }
            }
        }
        
        /// <summary>
        /// Event when Drag Detla
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (designerItem != null)
            {
                double deltaVertical;
                double deltaHorizontal; 

                // The thumb's own alignment names the edge it grabs. A corner thumb matches both
                // switches, while Center or Stretch skips that axis.
                switch (this.VerticalAlignment)
                {
                    case System.Windows.VerticalAlignment.Bottom:
                        // Dragging the bottom edge down gives a negative VerticalChange, so
                        // negating it lets Height minus delta grow. The Min stops shrinking at
                        // MinHeight: with ActualHeight 80, MinHeight 50 and an upward drag of 40,
                        // the delta is cut to 30 and Height ends at 50.
                        deltaVertical = Math.Min(-e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        // At angle 0 both position terms are zero, so only Height changes and the
                        // top edge stays put.
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + (transformOrigin.Y * deltaVertical * (1 - Math.Cos(-angle))));
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) - (deltaVertical * transformOrigin.Y * Math.Sin(-angle)));
                        designerItem.Height = designerItem.Height - deltaVertical;
                        break;
                    case System.Windows.VerticalAlignment.Top:
                        deltaVertical = Math.Min(e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        // At angle 0 this reduces to Top + delta: dragging the top edge down 10
                        // adds 10 to Top and takes 10 off Height, so the bottom edge stays where
                        // it was.
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + (deltaVertical * Math.Cos(-angle)) + (transformOrigin.Y * deltaVertical * (1 - Math.Cos(-angle))));
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaVertical * Math.Sin(-angle) - transformOrigin.Y * deltaVertical * Math.Sin(-angle));
                        designerItem.Height = designerItem.Height - deltaVertical;
                        break;
                }

                switch (this.HorizontalAlignment)
                {
                    case System.Windows.HorizontalAlignment.Left:
                        // At angle 0 the delta is added to Left and taken from Width, so the right
                        // edge keeps its place. MinWidth caps shrinking as in the vertical case.
                        deltaHorizontal = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + (deltaHorizontal * Math.Sin(angle)) - (transformOrigin.X * deltaHorizontal * Math.Sin(angle)));
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + (deltaHorizontal * Math.Cos(angle)) + (transformOrigin.X * deltaHorizontal * (1 - Math.Cos(angle))));
                        designerItem.Width = designerItem.Width - deltaHorizontal;
                        break;
                    case System.Windows.HorizontalAlignment.Right:
                        deltaHorizontal = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        // At angle 0 both corrections vanish and only Width changes.
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) - (transformOrigin.X * deltaHorizontal * Math.Sin(angle)));
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaHorizontal * transformOrigin.X * (1 - Math.Cos(angle)));
                        designerItem.Width = designerItem.Width - deltaHorizontal;
                        break;
                }
            }
            // Marks the routed DragDelta event handled, so handlers further up the tree do not
            // process this movement as well.
            e.Handled = true;
        }

        /// <summary>
        /// Event when Drag Completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The adorner exists only when DragStarted found a canvas and an adorner layer, so
            // only those drags are recorded. Unlike a move, a resize is recorded even when the
            // size is unchanged.
            if (adorner != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.canvas);
                if (adornerLayer != null)
                {
                    adornerLayer.Remove(adorner);
                }
                adorner = null;
                // Passes the starting Left, Top, Height and Width captured in DragStarted, not the
                // new values.
                OperatingProcess process = new OperatingProcess(C.ProcessID, ProcessType.ResizeItem, designerItem, InitialPosition_CanvasLeft, InitialPosition_CanvasTop, 0, Initial_Height, Initial_Width, 0, null, null, null, 0, 0, false, false, false, 0, null, null);
                C.OperatingProcessesStack.Push(process);
                C.ProcessID = C.ProcessID + 1;
                View.Windows.EditorWindow.Handle.UpdateUndoRedoButtonsState();
            }
        }
    }
}
