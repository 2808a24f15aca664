/*
 * Holds a deserialized cloud listing: a count, a total book count and title groups. Each group
 * carries subscription and series ids and names, a creation date string and its own array of
 * books, mapped from snake_case JSON keys.
 */
using Newtonsoft.Json;
using valtara.Business.MyBook.Model;

namespace valtara.Business.MyCloud.Model
{
	internal class CloudResult
	{
		[JsonProperty(PropertyName = "count")]
		public int Count { get; set; }

		[JsonProperty(PropertyName = "total_book_count")]
		public int TotalBookCount { get; set; }

		[JsonProperty(PropertyName = "title_list")]
		public TitleList[] TitleList { get; set; }
	}
	internal class TitleList
	{
		/// <summary>
		/// Nullable, so a missing or null id stays null instead of becoming zero.
		/// </summary>
		[JsonProperty(PropertyName = "subs_id")]
		public int? SubsID { get; set; }

		[JsonProperty(PropertyName = "subs_name")]
		public string SubsName { get; set; }

		[JsonProperty(PropertyName = "series_id")]
		public int? SeriesID { get; set; }

		[JsonProperty(PropertyName = "series_name")]
		public string SeriesName { get; set; }

		[JsonProperty(PropertyName = "create_date")]
		public string CreateDate { get; set; }

		[JsonProperty(PropertyName = "book_list")]
		public Book[] BookList { get; set; }
	}
}
