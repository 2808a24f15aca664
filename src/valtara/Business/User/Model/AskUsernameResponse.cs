/*
 * Reads the email field from a username lookup reply.
 */
using Newtonsoft.Json;

namespace valtara.Business.User.Model;

internal class AskUsernameResponse
{
	[JsonProperty(PropertyName = "email")]
	public string Email { get; set; }
}
