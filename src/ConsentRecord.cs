/*
 * Carries a consent's id and acceptance status, copied from a ConsentData, and Newtonsoft
 * serializes them under the names consent_id and accept_status.
 */
using Newtonsoft.Json;
using valtara.Business.Consent.Model;

public sealed class ConsentRecord : NotifyingModel
{
	private int consentId;

	private int acceptStatus;

	public ConsentRecord(ConsentData data)
	{
		ConsentID = data.ConsentID;
		AcceptStatus = data.AcceptStatus;
	}

	[JsonProperty("consent_id")]
	public int ConsentID
	{
		get
		{
			return consentId;
		}
		set
		{
			consentId = value;
		}
	}

	[JsonProperty("accept_status")]
	public int AcceptStatus
	{
		get
		{
			return acceptStatus;
		}
		set
		{
			acceptStatus = value;
		}
	}
}
