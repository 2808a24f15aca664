/// <summary>
/// A page size in PDF points: X is the width, Y the height.
/// </summary>
internal struct Point2D
{
    public double X;

    public double Y;

    public Point2D(double x, double y)
    {
        X = x;
        Y = y;
    }
}
