/*
 * Builds a plain-text status report of a Media Services account, printing each line to the console
 * and appending it to MediaServicesReport.txt in the application's base directory. Main takes an
 * Azure AD tenant domain and a REST API endpoint and builds a token-based CloudMediaContext. It
 * then writes account details followed by the encoding, streaming endpoint, channel, job and asset
 * sections, in that fixed order. Every section reads the shared static context and AppDomain
 * fields, so Main must set both before any section or Log call runs. Every report line goes
 * through Log, and Header writes the banner that opens each section.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.WindowsAzure.MediaServices.Client;

namespace MediaServicesReport
{
    class Program
    {
        static CloudMediaContext _context = null;
        /// <summary>
        /// Log reads BaseDirectory from this field on every call, so it must be set before the
        /// first Log.
        /// </summary>
        static AppDomain root = null;

        static void Main(string[] args)
        {
            // Exactly two arguments are required; any other count prints usage and exits without
            // contacting the service or creating the report file.
            if (args.Length != 2)
            {
                DisplayUsage();
                return;
            }

            string _AADTenantDomain = args[0];
            string _RESTAPIEndpoint = args[1];

            // This is set before any Log call because Log builds the report path from it.
            root = AppDomain.CurrentDomain;
            // The credentials hold only the tenant domain and the public Azure cloud environment;
            // the provider built from them is what the context is given for authentication.
            AzureAdTokenCredentials mediaCreds = new AzureAdTokenCredentials(_AADTenantDomain, AzureEnvironments.AzureCloudEnvironment);
            AzureAdTokenProvider aadTokenProvider = new AzureAdTokenProvider(mediaCreds);

            Uri _RESTAPIEndpointUri = null;
            // A malformed endpoint string makes the Uri constructor throw; only the message is
            // shown, and the program ends before any report line is written.
            try
            {
                _RESTAPIEndpointUri = new Uri(_RESTAPIEndpoint);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return;
            }

            _context = new CloudMediaContext(_RESTAPIEndpointUri, aadTokenProvider);

            // Log appends rather than overwrites, so this UTC stamp separates each run's report
            // from earlier ones in the same file.
            Log("         *** Report run " + DateTime.UtcNow.ToString() + " UTC ***");

            TableOfContents();

            Header("Account Information");
            Log("   Media Services account name: " + _RESTAPIEndpointUri.Host.Substring(0, _RESTAPIEndpointUri.Host.IndexOf(".")));
            // Writes the name, default flag and bytes used for each storage account the context
            // returns.
            foreach (IStorageAccount storage in _context.StorageAccounts)
            {
                Log("   Storage account: " + storage.Name + ", Default: " + storage.IsDefault.ToString());
                Log("   Storge bytes used: " + storage.BytesUsed.ToString());
            }
            Log("   Tenant Domain: " + _AADTenantDomain);
            Log("   REST API endpoint: " + _RESTAPIEndpoint);

            // The order of these sections matches the contents list written by TableOfContents;
            // keep the two in step when adding or moving a section.
            GetEncodingInfo();
            GetStreamingEndpointInfo();
            GetChannelInfo();
            GetJobInfo();
            GetAssetInfo();

            Console.WriteLine();
            Console.WriteLine();
            // This goes to the console only, after every report line; the path matches the one Log
            // appends to.
            Console.WriteLine("Your reports is located at " + root.BaseDirectory + "\\MediaServicesReport.txt");
        }

        /// <summary>
        /// Lists only the section titles; the sections themselves are written by Main and the Get*
        /// methods.
        /// </summary>
        static private void TableOfContents()
        {
            Log("************************************************");
            Log("*        REPORT SECTIONS");
            Log("*              Account Information");
            Log("*              Encoding");
            Log("*              Streaming Endpoints");
            Log("*              Channels");
            Log("*              Jobs");
            Log("*              Asset Info");
            Log("************************************************");
        }

        static private void GetAssetInfo()
        {
            Header("Asset Info");

            // Each total comes from calling Count over the matching collection on the shared
            // context.
            Log("   Total Assets: " + _context.Assets.Count().ToString());
            Log("   Total Access Policies: " + _context.AccessPolicies.Count().ToString());
            Log("   Total Locators: " + _context.Locators.Count().ToString());
            Log("   Total Filters: " + _context.Filters.Count().ToString());
        }

        static private void GetJobInfo()
        {
            Header("Jobs");

            Log("   Total jobs remembered: " + _context.Jobs.Count().ToString());
            Log("   ---Last 10 jobs---");

            // Sorts by end time, newest first, and keeps at most ten, while the total above counts
            // every job the context returns.
            var jobs = _context.Jobs.OrderByDescending(j => j.EndTime).Take(10);

            foreach (IJob job in jobs)
            {
                Log("");
                Log("   Job Name: " + job.Name);
                Log("      ID: " + job.Id);
                Log("      State: " + job.State);
                Log("      Created Date: " + job.Created.ToString() + " UTC");
                Log("      Start Time: " + job.StartTime.ToString());
                Log("      End Time: " + job.EndTime.ToString());
                Log("      Duration in seconds: " + job.RunningDuration.TotalSeconds.ToString());
                // Each input asset is followed by the names of its files, while output assets get
                // only their IDs.
                foreach (IAsset inputasset in job.InputMediaAssets)
                {
                    Log("      Input Asset ID: " + inputasset.Id);
                    foreach (IAssetFile InputAssetFile in inputasset.AssetFiles)
                        Log("         Input Asset File: " + InputAssetFile.Name);
                }

                foreach (IAsset outputasset in job.OutputMediaAssets)
                    Log("      Output Asset ID: " + outputasset.Id);

                // Each task's block ends with one line for each of its ErrorDetail entries.
                foreach (ITask task in job.Tasks)
                {
                    Log("      Task(s):");
                    Log("         Name: " + task.Name);
                    Log("         ID: " + task.Id);
                    Log("         State: " + task.State);
                    Log("         Start Time: " + task.StartTime.ToString());
                    Log("         End Time: " + task.EndTime.ToString());
                    Log("         Running Duration in seconds: " + task.RunningDuration.TotalSeconds.ToString());
                    Log("         Media Processor ID: " + task.MediaProcessorId);
                    Log("         Configuration: " + task.Configuration);
                    Log("         Perf Message: " + task.PerfMessage);
                    foreach (ErrorDetail err in task.ErrorDetails)
                        Log("         Error message: " + err.Message);
                }
            }
        }

        static private void GetChannelInfo()
        {
            Header("Channels");

            // Both the count and the loop below read Channels from the context.
            Log("   Number of channels: " + _context.Channels.Count().ToString());

            foreach (IChannel channel in _context.Channels)
            {
                Log("   Channel name: " + channel.Name);
                Log("      ID: " + channel.Id);
                Log("      State: " + channel.State.ToString());
                Log("      Encoding Type: " + channel.EncodingType.ToString());
                Log("      Creation Date: " + channel.Created.ToUniversalTime().ToString() + " UTC");
                Log("      Last Modified Date: " + channel.LastModified.ToUniversalTime().ToString() + " UTC");
                Log("      Description: " + channel.Description);

                // Preview endpoints are printed as full absolute URIs, like ingest endpoints
                // below.
                foreach (ChannelEndpoint preview in channel.Preview.Endpoints)
                    Log("      Preview URL: " + preview.Url.AbsoluteUri);

                foreach (ChannelEndpoint ingest in channel.Input.Endpoints)
                {
                    // Prints the full ingest URL; the port also follows on its own line.
                    Log("      Ingest URL: " + ingest.Url.AbsoluteUri);
                    Log("         Protocol: " + ingest.Protocol.ToString());
                    Log("         Port: " + ingest.Url.Port.ToString());
                }

                // Each program of the channel is listed beneath it, with its timestamps converted
                // to UTC and its AssetId shown as the archive asset.
                foreach (IProgram program in channel.Programs)
                {
                    Log("      Program Name: " + program.Name);
                    Log("         ID: " + program.Id);
                    Log("         State: " + program.State.ToString());
                    Log("         Creation Date: " + program.Created.ToUniversalTime().ToString() + " UTC");
                    Log("         Last Modified Date: " + program.LastModified.ToUniversalTime().ToString() + " UTC");
                    Log("         Description: " + program.Description);
                    Log("         Manifest Name: " + program.ManifestName);
                    Log("         Archive Asset ID: " + program.AssetId);
                }
            }
        }

        static private void GetStreamingEndpointInfo()
        {
            Header("Streaming Endpoints");

            // Writes one block for each streaming endpoint; the CDN profile line appears only when
            // CdnEnabled is true, so blocks can differ in length.
            foreach (IStreamingEndpoint endpoint in _context.StreamingEndpoints)
            {
                Log("   Endpoint name: " + endpoint.Name);
                Log("      State: " + endpoint.State.ToString());
                Log("      Version: " + endpoint.StreamingEndpointVersion);
                Log("      Streaming units: " + endpoint.ScaleUnits.ToString());
                Log("      CDN enabled: " + endpoint.CdnEnabled.ToString());
                if (endpoint.CdnEnabled)
                    Log("      CDN profile: " + endpoint.CdnProfile);
                Log("      Creation date: " + endpoint.Created.ToUniversalTime().ToString() + " UTC");
                Log("      Last Modified date: " + endpoint.LastModified.ToUniversalTime().ToString() + " UTC");
                Log("      Free trial end time: " + endpoint.FreeTrialEndTime.ToUniversalTime().ToString() + " UTC");
                Log("      Host name: " + endpoint.HostName);
            }
        }

        static private void GetEncodingInfo()
        {
            Header("Encoding");
            // Only the first reserved-units entry the context returns is reported; any further
            // entries are not read.
            var encoding_units = _context.EncodingReservedUnits.FirstOrDefault();
            Log("   Media Reserved Units: " + encoding_units.CurrentReservedUnits.ToString() + ", Type: " + encoding_units.ReservedUnitType.ToString());
            Log("   Media Services account ID: " + encoding_units.AccountId.ToString());
            Log("   Max reservable Media Reserved Units: " + encoding_units.MaxReservableUnits.ToString());
        }

        /// <summary>
        /// Writes the line to the console, then opens MediaServicesReport.txt in append mode,
        /// writes it and closes the file. Each call therefore opens and closes the file on its own,
        /// and the file keeps lines from earlier runs.
        /// </summary>
        public static void Log(string msg)
        {
            Console.WriteLine(msg);
            StreamWriter sw = File.AppendText(root.BaseDirectory + "\\MediaServicesReport.txt");
            try
            {
                sw.WriteLine(msg);
            }
            finally
            {
                // Closing in finally releases the file even when the write throws, so the next Log
                // call can open it again.
                sw.Close();
            }
        }

        /// <summary>
        /// Puts a blank line on each side of a title framed by ten equals signs, all routed through
        /// Log so headers reach both console and file.
        /// </summary>
        public static void Header(string message)
        {
            Log("");
            Log("========== " + message + " ==========");
            Log("");
        }

        /// <summary>
        /// Writes to the console only, because it runs before root is set, when Log could not build
        /// the report path.
        /// </summary>
        private static void DisplayUsage()
        {
            Console.WriteLine("\nThis application generates a report for common properties of your Media Services account.  This includes");
            Console.WriteLine("information about jobs, streaming endpoints, live channels, reserved units, asset stats, and more.");
            Console.WriteLine("A file called MediaServicesReport.txt will be created in this application's working folder.");
            Console.WriteLine("\nUsage:");
            Console.WriteLine("MediaServicesReport.exe <AAD tenant domain> <REST API endpoint>");
            Console.WriteLine("\n\nExample:\nMediaServicesReport.exe contoso.example https://accountname.restv2.westcentralus.media.azure.net/API");
        }
    }
}
