using valtara.Business;

/// <summary>
/// Failure that carries a payload describing the context in which it occurred.
/// </summary>
internal sealed class PayloadFailure<TPayload> : Failure
{		
	private TPayload payload;                 // Ctx failure occur
	
	/// <summary>
	/// Code, message and details go to the base Failure; only the context is kept here.
	/// </summary>
	public PayloadFailure(int code, string message, TPayload context, string details)
	: base(code, message, details)
	{
		this.SetPayload(context);
	}

	/// <summary>
	/// Returns the payload of the failure.
	/// </summary>
	/// <returns>context</returns>
	public TPayload GetPayload() { return payload; }
	
	/// <summary>
	/// Stores the payload of the failure.
	/// </summary>
	/// <param name="value">context</param>
	public void SetPayload(TPayload value) { payload = value; }
}
