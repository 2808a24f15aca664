/*
 * Computes a book's reading percentage and checks whether its local files are present.
 * CalculateReadPercent picks a formula from isUseAlter and FileType. It uses
 * CalculateChapterPercent's character-weighted estimate where chapter stats allow, and otherwise
 * falls back to chapter-count or page-count ratios. The presence checks build a folder from the
 * database path, the current user's name and the book id, then count html or apk files in it.
 * IsFileAccessError classifies exceptions, using IsUnderDownloadRoot for not-found errors.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml;
using valtara.Business.MyBook.Model;

/// <summary>
/// 项目共享功能静态类
/// </summary>
public static class ReadingProgress
{
	/// <summary>
	/// 按章节字数换算阅读进度百分比（0-100）
	/// </summary>
	/// <param name="book">书模型</param>
	/// <returns>0到100之间的百分比；数据不足时返回-1</returns>
	public static double CalculateChapterPercent(Book book)
	{
		if (book == null)
		{
			return -1;
		}

		// Any -1 from this method tells the caller to fall back to a coarser formula.
		var stats = book.EffectiveChapterStats;

		if (stats == null || stats.Count == 0)
		{
			return -1;
		}

		int targetChapter = book.CurrentChapter;
		double totalChars = 0;
		double charsBeforeCurrent = 0;
		double currentChapterChars = 0;
		bool hitCurrent = false;

		foreach (var item in stats)
		{
			// Entries with zero or negative CharCount are skipped entirely, so they shift neither
			// the total nor the position.
			if (item.CharCount <= 0)
			{
				continue;
			}

			totalChars += item.CharCount;

			if (item.ChapterNo < targetChapter)
			{
				charsBeforeCurrent += item.CharCount;
				continue;
			}

			// Chapters after the current one only add to the total; if ChapterNo repeats, the last
			// positive entry sets currentChapterChars.
			if (item.ChapterNo == targetChapter)
			{
				currentChapterChars = item.CharCount;
				hitCurrent = true;
			}
		}

		if (totalChars <= 0)
		{
			return -1;
		}

		if (hitCurrent == false)
		{
			return -1;
		}

		// CurrentPage is read as progress inside the chapter on a 0–10000 scale. For chapters of
		// 1000, 2000 and 1000 chars with chapter 2 at page 5000: (1000 + 0.5 × 2000) × 100 / 4000
		// = 50.
		double currentPage = book.CurrentPage;

		if (currentPage < 0)
		{
			currentPage = 0;
		}

		if (currentPage > 10000)
		{
			currentPage = 10000;
		}

		double currentPageBase1 = currentPage / 10000;
		double charsInCurrentChapter = currentPageBase1 * currentChapterChars;
		double percent = (charsBeforeCurrent + charsInCurrentChapter) * 100 / totalChars;

		if (percent < 0)
		{
			return 0;
		}

		if (percent > 100)
		{
			return 100;
		}

		return percent;
	}

	/// <summary>
	/// 换算书籍的阅读进度百分比
	/// </summary>
	/// <param name="book">书模型</param>
	/// <returns>0到100之间的百分比；无法换算时返回-1</returns>
	public static double CalculateReadPercent(Book book)
	{
		// isUseAlter 1 selects the alternate data, 0 the main data; any other value returns 0.
		if (book.isUseAlter == 1)
		{
			if (book.FileType == "text")
			{
				double precisePercent = CalculateChapterPercent(book);

			if (precisePercent >= 0)
			{
				return precisePercent;
			}

			if (book.EpubChapterCount == 0)
			{
				return -1;
			}

			// Chapter-count fallback: with EpubChapterCount 10, CurrentChapter 3 and CurrentPage
			// 5000 this gives 5 + 30 = 35.
			return book.CurrentPage * 100d / 10000d / book.EpubChapterCount + book.CurrentChapter * 100d / book.EpubChapterCount;
			}
			else if (book.FileType == "image")
			{
				// In inverted direction, page 0 or PageCount maps to 0 and page 1 maps to 100.
				// Other pages count back from the end.
				if (book.IsInvertReadDirection == true)
				{
					if (book.CurrentPage == 0)
					{
						return 0;
					}

					if (book.CurrentPage == book.PageCount)
					{
						return 0;
					}

					if (book.CurrentPage == 1)
					{
						return 100;
					}

					if (book.AlterPageCount == 0)
					{
						return 0;
					}

					// Integer arithmetic truncates before the result becomes double:
					// AlterPageCount 20 and page 6 give 15 × 100 / 20 = 75.
					return (book.AlterPageCount - book.CurrentPage + 1) * 100 / book.AlterPageCount;
				}
				else
				{
					if (book.CurrentPage == 1)
					{
						return 0;
					}

					if (book.AlterPageCount == 0)
					{
						return 0;
					}

					// Truncating integer ratio: page 7 of 20 gives 35.
					return book.CurrentPage * 100 / book.AlterPageCount;
				}
			}

			return -1;
		}
		else if (book.isUseAlter == 0)
		{
			// Main text files use PageCount with the same inverted-direction rules as the
			// alternate image branch.
			if (book.FileType == "text")
			{
				if (book.IsInvertReadDirection == true)
				{
					if (book.CurrentPage == 0)
					{
						return 0;
					}

					if (book.CurrentPage == book.PageCount)
					{
						return 0;
					}

					if (book.CurrentPage == 1)
					{
						return 100;
					}

					if (book.PageCount == 0)
					{
						return 0;
					}

					return (book.PageCount - book.CurrentPage + 1) * 100 / book.PageCount;
				}
				else
				{
					if (book.CurrentPage == 1)
					{
						return 0;
					}

					if (book.PageCount == 0)
					{
						return 0;
					}

					return book.CurrentPage * 100 / book.PageCount;
				}
			}
			else if (book.FileType == "image")
			{
				// Main image files take the chapter-weighted path, mirroring alternate text.
				double precisePercent = CalculateChapterPercent(book);

			if (precisePercent >= 0)
			{
				return precisePercent;
			}

			if (book.EpubChapterCount == 0)
			{
				return -1;
			}

			return book.CurrentPage * 100d / 10000d / book.EpubChapterCount + book.CurrentChapter * 100d / book.EpubChapterCount;
			}

			return -1;
		}

		return 0;
	}

	/// <summary>
	/// 判断指定数据库id的本地化数据是否已经下载
	/// </summary>
	/// <param name="book">书对象</param>
	/// <returns>true/false</returns>
	public static bool BookFolderExists(Book book)
	{
		var provider = ServiceRegistry.GetHostProvider();
		// Folder layout is database path, separator, user name, separator, BookID; only the
		// folder's existence is checked.
		if (Directory.Exists(AppPaths.GetEncodedDatabasePath() + CallerCheck.anw(1061127968) + provider.GetCurrentUser().UserName + CallerCheck.anw(1061127968) + book.BookID))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 判断异常是否为需要丢弃的本地数据异常（可接受直接清理）
	/// </summary>
	/// <param name="ex">异常对象</param>
	/// <returns>true 可继续按正常缺失/失败处理；false 不属于可接受异常</returns>
	public static bool IsFileAccessError(Exception ex)
	{
		// Unwraps nested AggregateException and TargetInvocationException, so the innermost cause
		// decides; for AggregateException only InnerException is followed.
		while ((ex as AggregateException != null || ex as TargetInvocationException != null)
			&& ex.InnerException != null)
		{
			ex = ex.InnerException;
		}

		if (ex as InvalidDataException != null)
		{
			return true;
		}

		// Not-found errors count only when their path text lies under the local root. FileName
		// falls back to Message, and directory errors offer only Message.
		if ((ex as FileNotFoundException) != null && IsUnderDownloadRoot((ex as FileNotFoundException).FileName ?? ex.Message))
		{
			return true;
		}

		if ((ex as DirectoryNotFoundException) != null && IsUnderDownloadRoot(ex.Message))
		{
			return true;
		}

		// Truncated streams, malformed XML and cryptographic failures are accepted wherever they
		// occur.
		if (ex as EndOfStreamException != null)
		{
			return true;
		}

		if (ex as XmlException != null)
		{
			return true;
		}

		if (ex as CryptographicException != null)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 判断路径文本是否位于本地下载数据根目录内
	/// </summary>
	/// <param name="path">需要判断的路径文本</param>
	/// <returns>true 路径位于本地下载数据根目录内；false 不是</returns>
	private static bool IsUnderDownloadRoot(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return false;
		}

		try
		{
			// The trailing backslash is trimmed and slashes in the path are normalized. A
			// case-insensitive substring match then lets the root appear anywhere in the text, and
			// any exception gives false.
			string downloadRoot = Path.GetFullPath(AppPaths.GetEncodedDatabasePath()).TrimEnd('\\');
			return path.Replace('/', '\\').IndexOf(downloadRoot, StringComparison.OrdinalIgnoreCase) >= 0;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// 判断指定数据库id的本地化数据是否已经准备完毕
	/// </summary>
	/// <param name="book">书对象</param>
	/// <returns>true/false</returns>
	public static bool IsBookDownloaded(Book book)
	{
		// These file and content types count as ready with no disk check.
		if (book.FileType == CallerCheck.anw(1061100071) || book.ContentType == CallerCheck.anw(1061145205))
		{
			return true;
		}

		var provider = ServiceRegistry.GetHostProvider();
		string path = AppPaths.GetEncodedDatabasePath() + CallerCheck.anw(1061127968) + provider.GetCurrentUser().UserName + CallerCheck.anw(1061127968);

		path = path + book.BookID;

		string runtimeFileType = book.FileType;

		// When an alternate is available, isUseAlter decides which file type drives the check.
		if (book.AlterIsAvailable)
		{
			runtimeFileType = book.isUseAlter == 1 ? book.AlterFileType : book.FileType;
		}

		#region 检查书籍本地化文件是否存在

		if (!Directory.Exists(path))
		{
			return false;
		}

		// 多文件书籍 
		if (runtimeFileType == "image")
		{
			// Multi-file books need at least one html file; a failed count is treated as missing.
			try
			{
				// 至少应该存在一个 html 文件
				if (FileUtils.CountFiles(path, "*.html") < 1)
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		// 单文件书籍
		int pageCount = book.isUseAlter == 1 ? book.AlterPageCount : book.PageCount;
		// Page count and pack size follow isUseAlter even when no alternate is available.
		int packSize = book.isUseAlter == 1 ? book.AlterPackSize : book.PackSize;
		int targetCount = 0;
		try
		{
			// A failed count leaves zero, so the check below fails whenever any package is
			// expected.
			targetCount = FileUtils.CountFiles(path, "*.apk");

		}
		catch (Exception)
		{
		}
		// Packages needed = ceiling(pages / pack size); 250 pages with pack size 100 need 3 apk
		// files.
		int expectedPackageCount = (int)Math.Ceiling((double)pageCount / packSize);
		if (targetCount < expectedPackageCount)
		{
			return false;
		}
		#endregion

		return true;
	}

	/// <summary>
	/// 判断当前状态证明存在Alter相关数据需要保管下载
	/// </summary>
	/// <param name="bookInfo">书籍数据综合（附加IsAlter状态）</param>
	/// <param name="dialogFileType">对话框的当前书籍类型</param>
	/// <returns>true Alter和dialogFileType不一致且Alter文件有数据；false 不存在Alter或状态不符合</returns>
	public static bool IsAlterFileTypeMatch(Book bookInfo, string dialogFileType)
	{
		// True only when an alternate exists and the dialog type differs from the main type while
		// equalling the alternate type.
		return bookInfo.AlterIsAvailable && dialogFileType != bookInfo.FileType && dialogFileType == bookInfo.AlterFileType;
	}

	/// <summary>
	/// 判断指定书籍类型的本地化文件是否齐全
	/// </summary>
	/// <param name="bookInfo">书籍数据综合（附加IsAlter状态）</param>
	/// <param name="dialogFileType">对话框的当前书籍类型</param>
	/// <returns>true 本地化文件齐全；false 文件缺失或类型不符</returns>
	public static bool IsBookPackCompleteFor(Book bookInfo, string dialogFileType)
	{
		#region 检查书旧本地化文件是否存在

		var provider = ServiceRegistry.GetHostProvider();
		string path = AppPaths.GetEncodedDatabasePath() + CallerCheck.anw(1061127968) + provider.GetCurrentUser().UserName + CallerCheck.anw(1061127968) + bookInfo.BookID;

		if (!Directory.Exists(path))
		{
			return false;
		}

		try
		{
			// 多文件书籍 
			if (dialogFileType == "image")
			{
				// 至少应该存在一个 html 文件
				return FileUtils.CountFiles(path, "*.html") >= 1;
			}

			// 单文件书籍
			if (dialogFileType == "text")
			{
				// Text uses the alternate counts only when the dialog type matches the alternate
				// rather than the main type.
				bool usingAlter = IsAlterFileTypeMatch(bookInfo, dialogFileType);
				int pageCount_ = usingAlter ? bookInfo.AlterPageCount : bookInfo.PageCount;
				int packSize_ = usingAlter ? bookInfo.AlterPackSize : bookInfo.PackSize;
				// A non-positive pack size fails here, before it reaches the division.
				if (packSize_ <= 0)
				{
					return false;
				}

				int expectedPackageCount_ = (int)Math.Ceiling((double)pageCount_ / packSize_);
				return FileUtils.CountFiles(path, "*.apk") >= expectedPackageCount_;
			}
		}
		catch (Exception)
		{
		}
		#endregion

		// Reached for dialog types other than image or text, and after any exception.
		return false;
	}
}
