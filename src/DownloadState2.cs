/// <summary>
/// Holds a download's progress number and finished flag, each read and set through same-named
/// method overloads.
/// </summary>
internal sealed class DownloadState2 {
    private int progress;

    private bool isFinished;

    public int Progress()
    {
        return progress;
    }

    public void Progress(int value)
    {
        progress = value;
    }

    public bool IsFinished()
    {
        return isFinished;
    }

    public void IsFinished(bool value)
    {
        isFinished = value;
    }
}
