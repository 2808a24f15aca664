using valtara.Business;

/// <summary>
/// Failure with code UNEXPECTED_RESPONSE whose message is formatted from that code and the name
/// of the type that failed.
/// </summary>
internal sealed class UnexpectedResponseFailure : Failure
{
    public UnexpectedResponseFailure(string typeName)
        : base(FailureCode.UNEXPECTED_RESPONSE, string.Format(CallerCheck.anw(1061137889), FailureCode.UNEXPECTED_RESPONSE, typeName))
    {
    }
}
