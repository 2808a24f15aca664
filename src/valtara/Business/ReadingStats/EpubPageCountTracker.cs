/*
 * Counts pages read in a reflowable book from fractional chapter progress (0 to 1) and the
 * chapter's page count. A session opens with StartSession and takes positions through
 * UpdateProgress. It is banked on chapter change, on end, or on a forward jump wider than a page
 * turn. Banking turns the span from the later of the segment start and the furthest point already
 * counted, up to the furthest point reached, into whole pages, so rereading adds nothing.
 */
using System;
using System.Collections.Generic;

namespace valtara.Business.ReadingStats;

internal class EpubPageCountTracker
{
	/// <summary>
	/// A forward move counts as a jump when it covers more than 1.5 turns' worth of pages; with 20
	/// pages and 1 page per turn, that is any delta above 0.075.
	/// </summary>
	private const double SeekPageThreshold = 1.5;

	private double sessionStartProgress;

	private double sessionMaxProgress;

	private int currentChapterPageCount;

	private bool isSessionActive;

	private int currentPagesPerTurn = 1;

	private readonly Dictionary<int, int> pagesReadPerChapter = new Dictionary<int, int>();

	private readonly Dictionary<int, double> countedProgressPerChapter = new Dictionary<int, double>();

	public int TotalPagesReadInSession { get; private set; }

	public int CurrentChapterIndex { get; private set; }

	public double CurrentProgress { get; private set; }

	public void StartSession(int chapterIndex, int pageCount, double progress, int pagesPerTurn = 1)
	{
		CurrentChapterIndex = chapterIndex;
		currentChapterPageCount = pageCount;
		currentPagesPerTurn = Math.Max(1, pagesPerTurn);
		double startProgress = (sessionStartProgress = Clamp01(progress));
		sessionMaxProgress = startProgress;
		CurrentProgress = startProgress;
		isSessionActive = true;
	}

	public void UpdateProgress(double progress)
	{
		if (isSessionActive)
		{
			progress = Clamp01(progress);
			double currentProgress = CurrentProgress;
			double delta = progress - currentProgress;
			// A jump banks what was read so far and restarts the segment at the new position, so
			// skipped pages are not counted.
			if (delta > 0.0 && currentChapterPageCount > 0 && delta * (double)currentChapterPageCount > SeekPageThreshold * (double)currentPagesPerTurn)
			{
				BankReadSegment();
				double newStart = (sessionStartProgress = progress);
				sessionMaxProgress = newStart;
				CurrentProgress = newStart;
			}
			else
			{
				CurrentProgress = progress;
				// Backward moves only change CurrentProgress; the maximum follows the furthest
				// point reached beyond the segment start.
				if (progress > sessionStartProgress && progress > sessionMaxProgress)
				{
					sessionMaxProgress = progress;
				}
			}
		}
	}

	public void ChangeToChapter(int chapterIndex, int pageCount, double progress, int pagesPerTurn = 1)
	{
		if (isSessionActive)
		{
			BankReadSegment();
		}
		StartSession(chapterIndex, pageCount, progress, pagesPerTurn);
	}

	public void EndSession()
	{
		if (isSessionActive)
		{
			BankReadSegment();
			isSessionActive = false;
		}
	}

	public void Reset()
	{
		TotalPagesReadInSession = 0;
		CurrentChapterIndex = 0;
		CurrentProgress = 0.0;
		sessionStartProgress = 0.0;
		sessionMaxProgress = 0.0;
		currentChapterPageCount = 0;
		currentPagesPerTurn = 1;
		isSessionActive = false;
		pagesReadPerChapter.Clear();
	}

	public void ResetTotalOnly()
	{
		TotalPagesReadInSession = 0;
	}

	public int GetPagesReadForChapter(int chapterIndex)
	{
		if (!pagesReadPerChapter.TryGetValue(chapterIndex, out var pages))
		{
			return 0;
		}
		return pages;
	}

	private void BankReadSegment()
	{
		countedProgressPerChapter.TryGetValue(CurrentChapterIndex, out var countedProgress);
		// Counting starts at the later of the segment start and the furthest point already banked
		// for this chapter.
		double from = Math.Max(sessionStartProgress, countedProgress);
		if (sessionMaxProgress > countedProgress)
		{
			countedProgressPerChapter[CurrentChapterIndex] = sessionMaxProgress;
		}
		if (!(sessionMaxProgress - from <= 0.0))
		{
			// Both ends are rounded to whole pages before subtracting. With 30 pages, going from
			// 0.25 to 0.5 gives round(15) - round(7.5) = 15 - 8 = 7 pages.
			int pages = (int)(Math.Round(sessionMaxProgress * (double)currentChapterPageCount, MidpointRounding.AwayFromZero) - Math.Round(from * (double)currentChapterPageCount, MidpointRounding.AwayFromZero));
			if (pages < 0)
			{
				pages = 0;
			}
			pagesReadPerChapter.TryGetValue(CurrentChapterIndex, out var previous);
			pagesReadPerChapter[CurrentChapterIndex] = previous + pages;
			TotalPagesReadInSession += pages;
		}
	}

	private static double Clamp01(double v)
	{
		if (!(v < 0.0))
		{
			if (!(v > 1.0))
			{
				return v;
			}
			return 1.0;
		}
		return 0.0;
	}
}
