/*
 * Holds login results read from JSON: session and temporary tokens, a customer mobile id, a server
 * timestamp string and the user email. The constructor fills in only the token and the mobile id.
 */
using Newtonsoft.Json;

namespace valtara.Business.User.Model;

internal class UserLoginModel
{
	[JsonProperty(PropertyName = "token")]
	public string Token { get; set; }

	[JsonProperty(PropertyName = "customer_mobile_id")]
	public string CustomerMobileID { get; set; }

	[JsonProperty(PropertyName = "temp_token")]
	public string TempToken { get; set; }

	[JsonProperty(PropertyName = "server_timestamp")]
	public string ServerTimeStamp { get; set; }

	[JsonProperty(PropertyName = "user_email")]
	public string UserEmail { get; set; }

	public UserLoginModel(string token, string customerMobileID)
	{
		Token = token;
		CustomerMobileID = customerMobileID;
	}
}
