/*
 * Receives events reported by the EPUB page, such as resizes, clicks, links, scrolls, wheel turns,
 * swipes, page changes and key presses. It turns them into calls on the ReaderPage and the
 * EpubReaderViewModel, both captured once at construction. Several handlers first tell
 * ReadingTimer that the user interacted. Most handlers then check the reading mode and ignore
 * events that belong to the other direction. Moving past an edge of the content goes through
 * UpdateProgressWithFlag, either after repeated wheel turns at that edge, on a single swipe there,
 * or after two key reports with the same offset.
 */
using App.Views;
using valtara.Business.ReadingStats;
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace valtara.UI.Epub
{
    /// <summary>
    /// ComVisible exposes this class and its public methods to COM callers, so renaming a method or
    /// changing its parameters changes what those callers must pass.
    /// </summary>
    [ComVisible(true)]
    public class ScriptingObject
    {
        ReaderPage epubReader;
        EpubReaderViewModel epubViewModel;
        /// <summary>
        /// These counters are shared by the vertical and horizontal wheel handlers. A counter is
        /// cleared only when the opposite edge branch runs or when the threshold fires.
        /// </summary>
        private int MouseWheelDownCount = 0;
        private int MouseWheelUpCount = 0;
        /// <summary>
        /// int.MinValue means no offset is pending, so the first key report after a move does not
        /// match.
        /// </summary>
        private int TempOffset = int.MinValue;

        public ScriptingObject(ReaderPage reader)
        {
            this.epubReader = reader;
            this.epubViewModel = reader.ViewModel;
        }

        public void OnWindowResize()
        {
            epubReader.UpdateSliderAsync();
        }

        public void OnDocumentClicked()
        {
            ReadingTimer.Instance.UserDidInteract();
            epubReader.ToggleMenuBar();
        }

        public void OnHyperlinkClicked(string title, string href)
        {
            epubReader.HandleLinkAsync(title, href);
        }

        public void OnWindowScroll(double clientHeight, double offsetY, double totalHeight)
        {
            if (epubViewModel.CurrentReadMode == PageDirection.Vertical)
            {
                double currentOffsetY = Math.Ceiling(offsetY);
                // The offset is rounded up, and being within 10 units of the bottom counts as the
                // end: with clientHeight 800 and totalHeight 2000, offset 1190.4 becomes 1191, and
                // 1991 >= 1990 shows the menu bar.
                if ((currentOffsetY + clientHeight) >= (totalHeight - 10))
                {
                    epubReader.ShowMenuBar();
                }
                else if (currentOffsetY <= 0)
                {
                    epubReader.ShowReadingOptions();
                }
                else
                {
                    epubReader.MenuPopup.IsOpen = false;
                    epubReader.ReadingOptionsPopup.IsOpen = false;
                }

                // This runs on every vertical scroll, whichever popup branch was taken, and passes
                // the rounded offset as an int.
                epubViewModel.UpdateProgress((int)currentOffsetY, clientHeight, totalHeight);
                epubViewModel.GoToNextPageAsync();
            }
        }

        public void OnMouseWheelVertical(string direction, double clientHeight, double offsetY, double totalHeight)
        {
            ReadingTimer.Instance.UserDidInteract();

            if (epubViewModel.CurrentReadMode == PageDirection.Vertical)
            {
                double currentOffsetY = Math.Ceiling(offsetY);
                // Unlike OnWindowScroll, there is no 10-unit tolerance here; the view must reach
                // totalHeight or go past it.
                if ((currentOffsetY + clientHeight) >= totalHeight && direction == "Down")
                {
                    epubReader.ShowMenuBar();

                    MouseWheelDownCount += 1;
                    MouseWheelUpCount = 0;

                    // Wheel-down turns at the bottom counted 1 to 5 only show the menu bar; the
                    // sixth counted turn resets the count and moves forward by 1 with flag false.
                    // Wheel turns away from the edges leave the count unchanged.
                    if (MouseWheelDownCount > 5 && MouseWheelDownCount != 0)
                    {
                        MouseWheelDownCount = 0;
                        epubReader.UpdateProgressWithFlag(1, false);
                        return;
                    }
                }
                else if (currentOffsetY <= 0 && direction == "Up")
                {
                    epubReader.ShowReadingOptions();
                    MouseWheelUpCount += 1;
                    MouseWheelDownCount = 0;

                    // Mirror of the forward case: the sixth counted wheel-up at the top resets the
                    // count and moves back by 1 with flag true.
                    if (MouseWheelUpCount > 5 && MouseWheelUpCount != 0)
                    {
                        MouseWheelUpCount = 0;
                        epubReader.UpdateProgressWithFlag(-1, true);
                        return;
                    }
                }
            }
        }

        public void OnMouseWheelHorizontal(string direction, double clientWidth, double offsetX, double totalWidth)
        {
            ReadingTimer.Instance.UserDidInteract();

            if (epubViewModel.CurrentReadMode == PageDirection.Horizontal)
            {
                double currentOffsetX = Math.Ceiling(offsetX);
                if ((currentOffsetX + clientWidth) >= totalWidth && direction == "Down")
                {
                    // Uses the same counters and the same more-than-five threshold as vertical
                    // mode, but shows no popups and moves by ForwardStep or BackwardStep.
                    MouseWheelDownCount += 1;
                    MouseWheelUpCount = 0;

                    if (MouseWheelDownCount > 5 && MouseWheelDownCount != 0)
                    {
                        MouseWheelDownCount = 0;
                        epubReader.UpdateProgressWithFlag(EpubReaderViewModel.ForwardStep, false);
                        return;
                    }
                }
                else if (currentOffsetX <= 0 && direction == "Up")
                {
                    MouseWheelUpCount += 1;
                    MouseWheelDownCount = 0;

                    if (MouseWheelUpCount > 5 && MouseWheelUpCount != 0)
                    {
                        MouseWheelUpCount = 0;
                        epubReader.UpdateProgressWithFlag(EpubReaderViewModel.BackwardStep, true);
                        return;
                    }
                }
            }
        }

        public void OnTouchSwipe(string direction, double clientWidth, double offsetX, double totalWidth)
        {
            ReadingTimer.Instance.UserDidInteract();

            if (epubViewModel.CurrentReadMode == PageDirection.Horizontal)
            {
                double currentOffsetX = Math.Ceiling(offsetX);
                // A swipe acts on the first event at an edge, with no counting: "Down" at the end
                // moves forward and "Up" at the start moves back.
                if ((currentOffsetX + clientWidth) >= totalWidth && direction == "Down")
                {
                    epubReader.UpdateProgressWithFlag(EpubReaderViewModel.ForwardStep, false);
                    return;
                }

                if (currentOffsetX <= 0 && direction == "Up")
                {
                    epubReader.UpdateProgressWithFlag(EpubReaderViewModel.BackwardStep, true);
                    return;
                }
            }
        }

        public void OnChangePageCallBack(int xOffset, int totalWidth)
        {
            if (epubViewModel.CurrentReadMode == PageDirection.Horizontal)
            {
                // Any exception thrown in this block is caught by the empty catch, so the
                // remaining steps are skipped and nothing reaches the caller.
                try
                {
                    // Maps the offset to a page by proportion: TotalPage 20, xOffset 1500 and
                    // totalWidth 6000 give round(5.0) = 5, and then the percentage is 5 / 20 =
                    // 0.25; a TotalPage of zero or less gives 0.
                    double currentPage = Math.Round((epubViewModel.TotalPage * xOffset) / (double)totalWidth);
                    epubViewModel.CurrentPage = (int)currentPage;
                    double percentage = epubViewModel.TotalPage > 0 ? (epubViewModel.CurrentPage / (double)epubViewModel.TotalPage) : 0;

                    epubViewModel.readingTracker.UpdateProgress(percentage);

                    ReadingTimer.Instance.UserDidInteract();

                    epubViewModel.GoToNextPageAsync();
                }
                catch
                {

                }
            }
        }

        public void OnKeyPressCallback(string direction, int offset)
        {
            if (epubViewModel.CurrentReadMode == PageDirection.Vertical)
            {
                // Acts only when the same offset is reported twice in a row, meaning the key press
                // did not scroll: 3400 followed by 3400 moves, while 3400 followed by 3600 just
                // stores 3600. Any direction other than "Up" counts as forward.
                if (TempOffset == offset)
                {
                    // After a move the stored offset is cleared, so the next move needs two more
                    // unchanged reports.
                    TempOffset = int.MinValue;

                    if (direction == "Up")
                    {
                        epubReader.UpdateProgressWithFlag(-1, true);
                    }
                    else
                    {
                        epubReader.UpdateProgressWithFlag(1, false);
                    }

                    return;
                }

                TempOffset = offset;
            }
        }
    }
}
