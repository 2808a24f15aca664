/*
 * Maps a promotion bubble JSON object onto properties by its snake_case key names through
 * Newtonsoft.Json, with nullable checks disabled. Dates and image paths stay as raw strings, the
 * action and requirements are nested objects, and only the show flag uses a custom converter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

#nullable disable

internal sealed class PromoBubble
{
    [JsonProperty("id")]
    public string Id { get; set; }

    /// <summary>
    /// The date_ and datetime_ pairs are separate keys, kept as unparsed strings; nothing here
    /// compares or validates them.
    /// </summary>
    [JsonProperty("date_begin")]
    public string DateBegin { get; set; }

    [JsonProperty("date_end")]
    public string DateEnd { get; set; }

    [JsonProperty("datetime_begin")]
    public string DatetimeBegin { get; set; }

    [JsonProperty("datetime_end")]
    public string DatetimeEnd { get; set; }

    /// <summary>
    /// Read through BoolIntJsonConverter instead of the default bool handling, so the JSON value
    /// must be in a form that converter accepts.
    /// </summary>
    [JsonProperty("show_bubble")]
    [JsonConverter(typeof(BoolIntJsonConverter))]
    public bool ShowBubble { get; set; }

    [JsonProperty("bubble_img_path")]
    public string BubbleImgPath { get; set; }

    [JsonProperty("bubble_img_en_path")]
    public string BubbleImgEnPath { get; set; }

    [JsonProperty("bubble_img_edition")]
    public string BubbleImgEdition { get; set; }

    [JsonProperty("bubble_img_en_edition")]
    public string BubbleImgEnEdition { get; set; }

    [JsonProperty("bubble_action")]
    public ActionInfo BubbleAction { get; set; }

    [JsonProperty("requirement_list")]
    public List<Requirement> RequirementList { get; set; }
}
