/*
 * Enumerations for reading-view settings and reading progress. Every member has an explicit
 * integer, so each stored or compared number stays tied to its member even if members are
 * reordered.
 */
namespace App.Views
{
    public enum ReadingState
    {
        STARTING = 0,
        RUNNING = 1,
        PAUSED = 2,
        CANCELED = 3,
        COMPLETED = 4,
        RECOVERING = 5,
        FAILED = 6,
        NONE = 7,
        Loading = 8,
    }

    public enum PageDirection
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum ReadingTheme
    {
        normal = 0,
        sepia = 1,
        night = 2,
        dark = 3,
    }

    public enum FitMode
    {
        fit_auto = 0,
        fit_width = 1,
        fit_height = 2,
    }

    public enum TextColorScheme
    {
        WHITE = 0,
        BLACK = 1,
        LINK = 2,
    }
}
