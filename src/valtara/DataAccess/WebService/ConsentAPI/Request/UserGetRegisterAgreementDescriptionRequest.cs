namespace valtara.DataAccess.WebService.ConsentAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;

    /// <summary>
    /// This call sends no token, only the registration channel in user_type.
    /// </summary>
    internal class UserGetRegisterAgreementDescriptionRequest : BaseRequest
    {
        public UserGetRegisterAgreementDescriptionRequest(string userType)
        {
            this.UserType = userType;
        }

        #region Http Parameter
        /// <summary>
        /// Returns agreement description by the
        /// channel through which the user registered
        /// </summary>
        [JsonProperty("user_type")]
        public string UserType { get; set; }
        #endregion
    }
}
