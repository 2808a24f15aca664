namespace valtara.DataAccess.WebService
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;

    ///<summary>
    ///Request input for MultipleRequestServerRequest API
    ///</summary>  
    public sealed class MultipleRequestInputRequest
    {
        /// <summary>
        /// One entry in a batched call. request_name is the key used to match this entry to its
        /// output.
        /// </summary>
        public MultipleRequestInputRequest(string request_name, string request_input_api, string request_input_method, object request_input_data)
        {
            this.RequestName = request_name;
            this.RequestInputApi = request_input_api;
            this.RequestInputMethod = request_input_method;
            this.RequestInputData = request_input_data;
        }

        #region Http Parameters

        /// <summary>
        /// Represents the name/key of the request. Developer can assign whatever name to this. 
        /// The purpose is for developer to use when reading the response.
        /// </summary>
        [JsonProperty("request_name")]
        public string RequestName { get; set; }

        /// <summary>
        /// Original API name, comes from each API description.
        /// </summary>
        [JsonProperty("request_input_api")]
        public string RequestInputApi { get; set; }

        /// <summary>
        /// Original request method, can be POST, GET or PUT.
        /// </summary>
        [JsonProperty("request_input_method")]
        public string RequestInputMethod { get; set; }

        /// <summary>
        /// The request data of each request follows the original API data model.
        /// </summary>
        [JsonProperty("request_input_data")]
        public object RequestInputData { get; set; }
        #endregion
    }

    ///<summary>
    ///Response output for MultipleRequestOutputResponse API
    ///</summary>  
    public class MultipleRequestOutputResponse
    {
        /// <summary>
        /// One output from the batch, matched to its input by request_name.
        /// </summary>
        public MultipleRequestOutputResponse(string requestName, object requestOutputData)
        {
            this.RequestName = requestName;
            this.RequestOutputData = requestOutputData;
        }

        #region Http Parameters
        /// <summary>
        /// The 'request_name' originated from request input.
        /// </summary>
        [JsonProperty("request_name")]
        public string RequestName { get; set; }

        /// <summary>
        /// The output result from each API.
        /// </summary>
        [JsonProperty("request_output_data")]
        public object RequestOutputData { get; set; }
        #endregion
    }

    ///<summary>
    ///Request input for MultipleRequestServerRequest API
    ///</summary>
    public sealed class MultipleRequestServerRequest
    {
        /// <summary>
        /// Builds the batch from ServerRequest items. request_count is taken as given and is not
        /// worked out from the list.
        /// </summary>
        public MultipleRequestServerRequest(string request_mode, int output_compress_level, int request_count, List<ServerRequest> request_list)
        {
            this.RequestMode = request_mode;
            this.OutputCompressLevel = output_compress_level;
            this.RequestCount = request_count;
            this.RequestList = new List<MultipleRequestInputRequest>();
            // Throws when request_list is null; an empty list gives an empty RequestList. Order is
            // kept.
            foreach (ServerRequest item in request_list)
            {
                // The third argument takes GetHost() but fills the request method field; keep this
                // mapping in line with the ServerRequest side.
                var inputRequest = new MultipleRequestInputRequest(item.GetAlias(), item.GetPath(), item.GetHost(), item.GetBody());
                this.RequestList.Add(inputRequest);
            }
        }

        #region Http Parameters
        /// <summary>
        /// Request mode, 0 = Async (Default), 1 = Sync, 2 = Atomic
        /// </summary>
        [JsonProperty("request_mode")]
        public string RequestMode { get; set; }

        /// <summary>
        /// Output compression system, 0 = no compress, 1 = gzip, 2 = LZF.
        /// </summary>
        [JsonProperty("output_compress_level")]
        public int OutputCompressLevel { get; set; }

        /// <summary>
        /// number of requests.
        /// </summary>
        [JsonProperty("request_count")]
        public int RequestCount { get; set; }

        /// <summary>
        /// List of request input for multiple request.
        /// </summary>
        [JsonProperty("request_list")]
        public List<MultipleRequestInputRequest> RequestList { get; set; }
        #endregion
    }

    ///<summary>
    ///Response output for MultipleRequestOutputResponse API
    ///</summary>  
    public class MultipleRequestServerResponse
    {
        /// <summary>
        /// Response for a batch; outputs are paired with inputs by name, not by position.
        /// </summary>
        public MultipleRequestServerResponse(ResponseStatus status, int requestCount, MultipleRequestOutputResponse[] requestList)
        {
            this.Status = status;
            this.RequestCount = requestCount;
            this.RequestList = requestList;
        }

        #region Http Parameters

        /// <summary>
        /// This has no JsonProperty, so it maps under its own name, Status.
        /// </summary>
        public ResponseStatus Status { get; set; }

        /// <summary>
        /// number of requests.
        /// </summary>
        [JsonProperty("request_count"), JsonConverter(typeof(IntStringJsonConverter))]
        public int RequestCount { get; set; }

        /// <summary>
        /// List of request output for multiple request.
        /// </summary>
        [JsonProperty("request_list")]
        public MultipleRequestOutputResponse[] RequestList { get; set; }
        #endregion
    }
}
