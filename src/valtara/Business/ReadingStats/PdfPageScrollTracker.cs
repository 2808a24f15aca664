/*
 * Counts distinct pages read in a paged PDF view. Forward moves of at most one page step add each
 * newly reached page once; larger jumps and backward moves only change the current page.
 */
using System;
using System.Collections.Generic;

namespace valtara.Business.ReadingStats;

internal class PdfPageScrollTracker
{
	private readonly HashSet<int> countedPages = new HashSet<int>();

	public int ReadingPageCount { get; private set; }

	public int CurrentPage { get; private set; }

	public void SetInitialPage(int initialPage, int totalPage, int pageStep = 1)
	{
		CurrentPage = initialPage;
		// Marks the pages already on screen as seen without counting them as read; for example,
		// page 10 with a step of 2 marks pages 9 and 10.
		for (int page = Math.Max(1, initialPage - pageStep + 1); page <= initialPage; page++)
		{
			countedPages.Add(page);
		}
	}

	public void Update(int currentPage, int totalPage, int pageStep = 1)
	{
		if (currentPage >= 1 && totalPage > 0 && currentPage <= totalPage)
		{
			if (pageStep < 1)
			{
				pageStep = 1;
			}
			if (currentPage != CurrentPage)
			{
				// For example, with a step of 2, moving from page 4 to page 6 adds pages 5 and 6
				// unless they were already seen.
				if (currentPage > CurrentPage && currentPage - CurrentPage <= pageStep)
				{
					for (int i = CurrentPage + 1; i <= currentPage; i++)
					{
						if (countedPages.Add(i))
						{
							ReadingPageCount++;
						}
					}
				}
				CurrentPage = currentPage;
			}
		}
	}

	public void RealignCurrentPage(int currentPage)
	{
		CurrentPage = currentPage;
	}

	public void ResetCount()
	{
		ReadingPageCount = 0;
	}

	public void Reset()
	{
		ReadingPageCount = 0;
		CurrentPage = 0;
		countedPages.Clear();
	}
}
