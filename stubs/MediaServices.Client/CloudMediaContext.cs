// Stands in for the client library's CloudMediaContext: each read of a set asks the REST service
// for it anew, GET <endpoint>/<SetName>, and reads the JSON array that comes back.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;

namespace Microsoft.WindowsAzure.MediaServices.Client
{
    public class CloudMediaContext
    {
        static readonly HttpClient http = new HttpClient();
        readonly string _endpoint;

        public CloudMediaContext(Uri apiServer, AzureAdTokenProvider tokenProvider)
        {
            _endpoint = apiServer.AbsoluteUri.TrimEnd('/');
        }

        public IEnumerable<IStorageAccount> StorageAccounts => Get<IStorageAccount>("StorageAccounts");
        public IEnumerable<IEncodingReservedUnit> EncodingReservedUnits => Get<IEncodingReservedUnit>("EncodingReservedUnits");
        public IEnumerable<IStreamingEndpoint> StreamingEndpoints => Get<IStreamingEndpoint>("StreamingEndpoints");
        public IEnumerable<IChannel> Channels => Get<IChannel>("Channels");
        public IEnumerable<IJob> Jobs => Get<IJob>("Jobs");
        public IEnumerable<IAsset> Assets => Get<IAsset>("Assets");
        // Only counted by the report, so their entries stay plain JSON.
        public IEnumerable<JsonElement> AccessPolicies => Get<JsonElement>("AccessPolicies");
        public IEnumerable<JsonElement> Locators => Get<JsonElement>("Locators");
        public IEnumerable<JsonElement> Filters => Get<JsonElement>("Filters");

        List<T> Get<T>(string setName)
        {
            string json = http.GetStringAsync(_endpoint + "/" + setName).GetAwaiter().GetResult();
            return JsonSerializer.Deserialize<List<T>>(json);
        }
    }
}
