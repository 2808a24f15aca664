/*
 * Reads a single url field from a password strength reply.
 */
using Newtonsoft.Json;

namespace valtara.Business.User.Model;

internal class UserGetLibPasswordStrengthResponse
{
	[JsonProperty(PropertyName = "url")]
	public string Url { get; set; }
}
