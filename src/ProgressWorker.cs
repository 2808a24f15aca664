using System.ComponentModel;

/// <summary>
/// A render worker that remembers which page it was started on and whether it renders again.
/// </summary>
internal sealed class ProgressWorker : BackgroundWorker
{
    public int currentIndex = -1;

    public int lastIndex = -1;

    public bool isRetry;

    public void StartIndexed(int index, bool retry)
    {
        currentIndex = index;
        isRetry = retry;
        RunWorkerAsync(index);
    }
}
