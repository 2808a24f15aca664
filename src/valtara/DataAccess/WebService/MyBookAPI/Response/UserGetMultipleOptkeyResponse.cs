/*
 * Wraps the server's book array as a list of BookUpdateOptkeyResponse entries, one per returned
 * item.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    class UserGetMultipleOptkeyResponse
    {
        public UserGetMultipleOptkeyResponse()
        {
            
        }
        public List<BookUpdateOptkeyResponse> book { get; set; }
    }
}
