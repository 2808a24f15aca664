// Stand-in for the WPF.FlipView package (not served here): the callback a FlipView calls after it
// moved, or when asked to move past either end.
namespace WPF.FlipView
{
    public interface FlipviewPageChangeCallback
    {
        void onMoveNextPage(int a);

        void onMovePreviousPage(int a);

        /// <summary>Next was asked on the last item.</summary>
        void onClickPreviousFinalPage();

        /// <summary>Previous was asked on the first item.</summary>
        void onClickNextFirstPage();
    }
}
