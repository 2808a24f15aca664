/*
 * Holds a book's table of contents text as the server returns it, with its version number read
 * from toc_ver.
 */
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    class UserGetBookTocResponse
    {
        public UserGetBookTocResponse()
        {
            
        }
        public string toc { get; set; }

        [JsonProperty("toc_ver")]
        public int tocVer { get; set; }
    }
}
