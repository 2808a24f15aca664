/*
 * Failure with UNKNOWN_ERROR code and message "Error code: " plus that code.
 */
using valtara.Business;

internal sealed class DefaultFailure : Failure {

    public DefaultFailure() : base(Failure.FailureCode.UNKNOWN_ERROR, string.Format("Error code: {0}", Failure.FailureCode.UNKNOWN_ERROR)) {
    }
}
