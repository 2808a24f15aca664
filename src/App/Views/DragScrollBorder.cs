/*
 * Lets the user drag the child of a ScrollViewer to scroll it. A left press records the pointer
 * position and scroll offsets and captures the mouse on the child. Each move while the child holds
 * capture scrolls by the pointer's travel from the press point, and release ends the capture. The
 * border must sit directly in a ScrollViewer, because every handler casts Parent to one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views;

public sealed partial class DragScrollBorder : Border
{
	private UIElement dragTarget;

	private Point startOffset;

	private Point startPoint;

	private Point dragDelta;

	private Button clickButton;

	private DateTime pressTime;

	public DragScrollBorder()
	{
	}

	public override UIElement Child
	{
		get => base.Child;
		set
		{
			if (value != null && value != Child)
			{
				// Assigning a new, non-null child makes it the drag target; each such call
				// subscribes the three mouse handlers again.
				AttachDragTarget(value);
			}

			base.Child = value;
		}
	}

	public void AttachDragTarget(UIElement element)
	{
		dragTarget = element;
		if (dragTarget != null)
		{
			// The handlers go on the border rather than the child; the captured child's mouse
			// events bubble up to them.
			MouseLeftButtonDown += OnMouseLeftButtonDown;
			MouseLeftButtonUp += OnMouseLeftButtonUp;
			MouseMove += OnMouseMove;
		}
	}

	private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		var scrollViewer = (ScrollViewer)Parent;
		if (dragTarget != null)
		{
			pressTime = DateTime.Now;
			startPoint = e.GetPosition(scrollViewer);
			dragDelta = new Point();
			startOffset = new Point(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);
			Cursor = Cursors.Hand;
			dragTarget.CaptureMouse();
		}
	}

	private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (dragTarget != null)
		{
			dragTarget.ReleaseMouseCapture();
			Cursor = Cursors.Arrow;
			var t = DateTime.Now - pressTime;
			// A short press with little movement counts as a click and is forwarded to clickButton as a
			// Click event. dragDelta holds the largest pointer travel since the press.
			if (dragDelta.X < 5.0 && dragDelta.Y < 5.0 && t.TotalSeconds < 1.0 && clickButton != null)
			{
				clickButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
			}
		}
	}

	private void OnMouseMove(object sender, MouseEventArgs e)
	{
		var scrollViewer = (ScrollViewer)Parent;
		if (dragTarget != null && dragTarget.IsMouseCaptured && scrollViewer != null)
		{
			// Offsets move opposite to the pointer: with a start offset of 100, a press at y 200
			// and the pointer now at 150, the vertical offset becomes 150.
			var num = startOffset.X + (startPoint.X - e.GetPosition(scrollViewer).X);
			var num2 = startOffset.Y + (startPoint.Y - e.GetPosition(scrollViewer).Y);
			var pos = e.GetPosition(scrollViewer);
			// Keeps the largest distance from the press point on each axis, so a drag that returns
			// to where it began still does not count as a click.
			dragDelta = new Point(Math.Max(dragDelta.X, Math.Abs(startPoint.X - pos.X)), Math.Max(dragDelta.Y, Math.Abs(startPoint.Y - pos.Y)));
			scrollViewer.ScrollToVerticalOffset(num2);
			scrollViewer.ScrollToHorizontalOffset(num);
		}
	}
}
