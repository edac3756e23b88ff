// Stands in for the client library's entity types: plain classes, under the names the report
// program uses, that CloudMediaContext fills from the service's JSON. Related entities come
// nested in their entity's JSON.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsAzure.MediaServices.Client
{
    /// <summary>
    /// This stub declares classes that CloudMediaContext deserializes from JSON, whereas in the
    /// client library IStorageAccount and the other I-named entity types are interfaces.
    /// </summary>
    public class IStorageAccount
    {
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public long BytesUsed { get; set; }
    }

    public class IEncodingReservedUnit
    {
        public int CurrentReservedUnits { get; set; }
        public string ReservedUnitType { get; set; }
        public Guid AccountId { get; set; }
        public int MaxReservableUnits { get; set; }
    }

    public class IStreamingEndpoint
    {
        public string Name { get; set; }
        /// <summary>
        /// State is a plain string holding whatever the JSON says, whereas the client library types
        /// the states of streaming endpoints, channels, programs, jobs and tasks as enums.
        /// </summary>
        public string State { get; set; }
        public string StreamingEndpointVersion { get; set; }
        public int ScaleUnits { get; set; }
        public bool CdnEnabled { get; set; }
        public string CdnProfile { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public DateTime FreeTrialEndTime { get; set; }
        public string HostName { get; set; }
    }

    public class IChannel
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string State { get; set; }
        public string EncodingType { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string Description { get; set; }
        public ChannelEndpoints Preview { get; set; } = new ChannelEndpoints();
        public ChannelEndpoints Input { get; set; } = new ChannelEndpoints();
        public List<IProgram> Programs { get; set; } = new List<IProgram>();
    }

    // A channel's Preview and Input, each holding its endpoints.
    public class ChannelEndpoints
    {
        public List<ChannelEndpoint> Endpoints { get; set; } = new List<ChannelEndpoint>();
    }

    public class ChannelEndpoint
    {
        public string Protocol { get; set; }
        public Uri Url { get; set; }
    }

    public class IProgram
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string State { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastModified { get; set; }
        public string Description { get; set; }
        public string ManifestName { get; set; }
        public string AssetId { get; set; }
    }

    public class IJob
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string State { get; set; }
        public DateTime Created { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan RunningDuration { get; set; }
        public List<IAsset> InputMediaAssets { get; set; } = new List<IAsset>();
        public List<IAsset> OutputMediaAssets { get; set; } = new List<IAsset>();
        public List<ITask> Tasks { get; set; } = new List<ITask>();
    }

    public class IAsset
    {
        public string Id { get; set; }
        public List<IAssetFile> AssetFiles { get; set; } = new List<IAssetFile>();
    }

    public class IAssetFile
    {
        public string Name { get; set; }
    }

    public class ITask
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string State { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan RunningDuration { get; set; }
        public string MediaProcessorId { get; set; }
        public string Configuration { get; set; }
        public string PerfMessage { get; set; }
        public List<ErrorDetail> ErrorDetails { get; set; } = new List<ErrorDetail>();
    }

    public class ErrorDetail
    {
        public string Message { get; set; }
    }
}
