/*
 * Plain data holder for a pack's index, name, percentage and position, with an optional explicit
 * display name.
 */
#pragma warning disable IDE1006



public sealed class PackInfo
{
    public int        PackIndex { get; set; }

    public string     PackName  { get; set; }

    public int        PercentH  { get; set; }

    public int        Position  { get; set; }

    public string      Name;


    public string GetDisplayName()
    {
        // Name wins when set; otherwise PackName "A" with PercentH 50 gives "A:50%".
        if (Name == null)
            return PackName  + ":"  +  PercentH.ToString() + "%";
        else
            return Name;
    }

}
