namespace App.Views
{
    // A point on CircularLayoutControl's circle, in pixels from the control's top left corner.
    public class WindowPosition
    {
        public float Left { get; set; }

        public float Top { get; set; }
    }
}
