/*
 * Lets the user drag a canvas item by a thumb. DragStarted takes the item from the thumb's
 * DataContext as a ContentControl and stores its RotateTransform and starting Canvas.Left/Top.
 * Each DragDelta shifts the item by the pointer movement, mapped through that rotation.
 * DragCompleted records the starting position in an OperatingProcess pushed onto
 * C.OperatingProcessesStack. The handlers share the fields set in DragStarted, so the later two
 * act only when that start found an item.
 */
using GreetingCardMaker.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace GreetingCardMaker.Tools
{
    public class MoveThumb : Thumb
    {
        /// <summary>
        /// Null when the item has no RotateTransform; drag changes are then applied unchanged.
        /// </summary>
        private RotateTransform rotateTransform;
        private ContentControl designerItem;
        private double InitialPosition_CanvasLeft;
        private double InitialPosition_CanvasTop;

        public MoveThumb()
        {
            DragStarted += new DragStartedEventHandler(this.MoveThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(this.MoveThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(this.MoveThumb_DragCompleted);
        }

        /// <summary>
        /// Event when Drag Starts
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            designerItem = DataContext as ContentControl;

            if (designerItem != null)
            {
                rotateTransform = designerItem.RenderTransform as RotateTransform;
                //Initial Position
                InitialPosition_CanvasLeft = System.Windows.Controls.Canvas.GetLeft(designerItem);
                InitialPosition_CanvasTop = System.Windows.Controls.Canvas.GetTop(designerItem);
            }
        }

        /// <summary>
        /// Event when Drag detla
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (designerItem != null)
            {
                // The thumb lies inside the rotated item, so the change arrives in the item's
                // rotated axes, and rotating it maps it onto the canvas axes. For a
                // RotateTransform of 90 degrees centred at 0,0, a change of (10, 0) becomes (0,
                // 10), which moves the item 10 down.
                Point horizChange = new Point(e.HorizontalChange, e.VerticalChange);
                if (rotateTransform != null)
                {
                    horizChange = rotateTransform.Transform(horizChange);
                }
                System.Windows.Controls.Canvas.SetLeft(designerItem, System.Windows.Controls.Canvas.GetLeft(designerItem) + horizChange.X);
                System.Windows.Controls.Canvas.SetTop(designerItem, System.Windows.Controls.Canvas.GetTop(designerItem) + horizChange.Y);
            }
        }

        /// <summary>
        /// Event when Drag Completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MoveThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A drag that leaves Left and Top where they started records nothing, so a plain click
            // adds no entry.
            if (designerItem != null && (InitialPosition_CanvasLeft != Canvas.GetLeft(designerItem) || InitialPosition_CanvasTop != Canvas.GetTop(designerItem)))
            {
                OperatingProcess process = new OperatingProcess(C.ProcessID,ProcessType.MoveItem,designerItem ,InitialPosition_CanvasLeft,InitialPosition_CanvasTop,0,0,0,0,null,null,null,0,0,false,false,false,0,null,null);
                C.OperatingProcessesStack.Push(process);
                // Increments C.ProcessID after use, so the next OperatingProcess is built with the
                // following value.
                C.ProcessID = C.ProcessID+1;
                View.Windows.EditorWindow.Handle.UpdateUndoRedoButtonsState();
            }
        }

        
    }
}
