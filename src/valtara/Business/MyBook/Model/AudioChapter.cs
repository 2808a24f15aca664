/*
 * JSON shape of one audio chapter. edition has no JsonProperty, so Newtonsoft matches it by its
 * own name, ignoring case.
 */
using Newtonsoft.Json;

namespace valtara.Business.MyBook.Model;

public class AudioChapter {
    public AudioChapter() {
    }

    [JsonProperty("chapter_id")]
    public int chapterId { get; set; }

    [JsonProperty("duration")]
    [JsonConverter(typeof(IntStringJsonConverter))]
    public int duration { get; set; }
    [JsonProperty("sequence_no")]
    public int sequenceNo { get; set; }
    public int edition { get; set; }
}
