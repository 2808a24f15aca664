/// <summary>
/// A page size in PDF points: eof is the width, Y the height.
/// </summary>
internal struct Point2D
{
    public double eof;

    public double Y;

    public Point2D(double x, double y)
    {
        eof = x;
        Y = y;
    }
}
