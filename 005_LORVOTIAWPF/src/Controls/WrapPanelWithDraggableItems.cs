/*
 * Lets the user reorder a WrapPanel's children by dragging one onto another, and move a child from
 * one such panel to another. A left-button press on a child records the start point. Moving past
 * the system drag distance captures the mouse and starts DoDragDrop, with the child stored under
 * the format "UIElement". The receiving panel's Drop handler inserts the element at the position
 * of the child it was dropped on, resets the drag state of both panels and raises Dropped. IsDown,
 * IsDragging, StartPoint and RealDragSource carry this state between the mouse handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using LORVOTIA.WPF.Helpers;

namespace LORVOTIA.WPF.Controls
{
    public class WrapPanelWithDraggableItems : WrapPanel
    {
        private bool IsDown;
        private bool IsDragging;
        private Point StartPoint;
        /// <summary>
        /// DummyDragSource is passed to DoDragDrop as the drag source in place of the dragged
        /// child; the child itself travels in the data object.
        /// </summary>
        private UIElement RealDragSource; private UIElement DummyDragSource = new UIElement();
        /// <summary>
        /// This flag only controls whether a mouse-down can start a drag. AllowDrop stays true, so
        /// the panel still accepts drops when it is false.
        /// </summary>
        public bool EnableDragDrop { get; set; }

        public event DroppedEventHandler Dropped;

        public WrapPanelWithDraggableItems()
        {
            this.AllowDrop = true;
            this.EnableDragDrop = true;
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(WrapPanelWithDraggableItems_PreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(WrapPanelWithDraggableItems_PreviewMouseLeftButtonUp);
            this.PreviewMouseMove += new MouseEventHandler(WrapPanelWithDraggableItems_PreviewMouseMove);
            this.DragEnter += new DragEventHandler(WrapPanelWithDraggableItems_DragEnter);
            this.Drop += new DragEventHandler(WrapPanelWithDraggableItems_Drop);
        }

        /// <summary>
        /// A target panel also calls this on the source panel after a cross-panel drop, so the
        /// source stops treating the mouse as down and releases its capture.
        /// </summary>
        public void ReleaseDragDrop()
        {
            IsDown = false;
            IsDragging = false;
            if (RealDragSource != null)
            {
                RealDragSource.ReleaseMouseCapture();
            }
        }

        private void WrapPanelWithDraggableItems_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("UIElement"))
            {
                UIElement element = e.Data.GetData("UIElement") as UIElement;

                // The drop position is the child under the pointer. If e.Source is not a direct
                // child, such as a nested element or the panel itself, index stays -1 and nothing
                // moves, but Dropped still fires with DraggedFrom null.
                UIElement target = e.Source as UIElement;

                WrapPanelWithDraggableItems sourcePanel = null;

                int index = -1;
                int count = 0;
                foreach (UIElement item in Children)
                {
                    if (item.Equals(target))
                    {
                        index = count;
                        break;
                    }

                    count++;
                }

                if (index != -1)
                {
                    // Any exception from the move is discarded; the state reset and the Dropped
                    // event below still run.
                    try
                    {
                        sourcePanel = LORVOTIA.WPF.Helpers.
                            TreeHelper.GetParent<WrapPanelWithDraggableItems>(element);
                        if (sourcePanel != null && sourcePanel != this)
                        {
                            sourcePanel.Children.Remove(element);
                            sourcePanel.ReleaseDragDrop();
                        }
                        else
                        {
                            // A same-panel move removes the element before inserting it, so the
                            // index shifts. With A,B,C, dropping A on C gives index 2 and then
                            // B,C,A; dropping C on A gives index 0 and then C,A,B.
                            Children.Remove(element);
                        }
                        Children.Insert(index, element); 
                    }
                    catch
                    {
                    }
                }

                IsDown = false;
                IsDragging = false;
                if (RealDragSource != null)
                {
                    RealDragSource.ReleaseMouseCapture();
                }

                // DraggedFrom is this panel for a same-panel move and the other panel for a
                // cross-panel move. It is null when no target child was found.
                if (Dropped != null)
                {
                    Dropped(this, new DroppedEventArgs
                    {
                        OriginalEvent = e,
                        DroppedItem = element,
                        DraggedFrom = sourcePanel,
                        DroppedTo = this
                    });
                }
            }
        }

        private void WrapPanelWithDraggableItems_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("UIElement"))
                return;

            // If the UIElement format is missing, the effects are left as they were given.
            e.Effects = DragDropEffects.Move;
        }

        private void WrapPanelWithDraggableItems_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (IsDown)
            {
                if (!IsDragging)
                {
                    Point position = e.GetPosition(this);
                    // Both axes are checked against the system thresholds, so a plain click never
                    // starts a drag.
                    if (Math.Abs(position.X - StartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(e.GetPosition(this).Y - StartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        IsDragging = true;
                        RealDragSource = e.Source as UIElement;
                        RealDragSource.CaptureMouse();
                        
                        // DoDragDrop blocks until the drop ends, and the Drop handler runs inside
                        // this call. A drop outside any panel or a cancel runs no handler, so the
                        // drag state is reset here.
                        DragDrop.DoDragDrop(DummyDragSource, new DataObject("UIElement", e.Source, true), DragDropEffects.All);
                        ReleaseDragDrop();
                    }
                }
            }
        }

        private void WrapPanelWithDraggableItems_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsDown = false;
            IsDragging = false;
            if (RealDragSource != null)
            {
                RealDragSource.ReleaseMouseCapture();
            }
        }

        private void WrapPanelWithDraggableItems_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EnableDragDrop)
            {
                // A press on the panel's empty area has the panel itself as its source, so it
                // never arms a drag.
                if (e.Source != this)
                {
                    IsDown = true;
                    StartPoint = e.GetPosition(this);
                }            
            }
        }
    }
}
