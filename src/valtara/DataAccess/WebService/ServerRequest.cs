/*
 * Bundles what one server call needs: a URI template, a method string, a payload object, optional
 * TokenRecord settings and a key. The constructor stores each value through a private setter, and
 * nothing outside the class can replace them, so the references are fixed after creation. When no
 * unique key is passed, the method string is used as the key, and GetAlias returns that key.
 */
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService
{
    public sealed class ServerRequest
    {
        private string UniqueKey { get; set; }
        private string UriTemplate { get; set; }
        private string Method { get; set; }
        private object Payload;
        private TokenRecord serializerSettings;
        public ServerRequest(string uriTemp, string method, object payload, TokenRecord serializeSettings = null, string uniqueKey = null)
        {
            SetUriTemplate(uriTemp);
            this.SetMethod(method);
            this.SetUniqueKey((uniqueKey == null ? method : uniqueKey));
            this.SetPayload(payload);
            this.SetSerializerSettings(serializeSettings);
        }

        public string GetPath()
        {
            return UriTemplate;
        }
        private void SetUriTemplate(string UriTemplate)
        {
            this.UriTemplate = UriTemplate;
        }

        /// <summary>
        /// Returns the method string given as the second constructor argument.
        /// </summary>
        public string GetHost()
        {
            return Method;
        }
        private void SetMethod(string Method)
        {
            this.Method = Method;
        }

        public string GetAlias()
        {
            return UniqueKey;
        }
        private void SetUniqueKey(string UniqueKey)
        {
            this.UniqueKey = UniqueKey;
        }

        public object GetBody()
        {
            return Payload;
        }
        private void SetPayload(object payload)
        {
            this.Payload = payload;
        }

        /// <summary>
        /// May be null, because the constructor parameter defaults to null.
        /// </summary>
        public TokenRecord GetOptions()
        {
            return serializerSettings;
        }

        private void SetSerializerSettings (TokenRecord serializerSettings)
        {
            this.serializerSettings = serializerSettings;
        }
    }
}
