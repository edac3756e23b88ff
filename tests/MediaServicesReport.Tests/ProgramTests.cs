using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace MediaServicesReport.Tests
{
    // One class, since the program keeps its state in static fields and the console is shared.
    // Each test runs Program.Main against the service's stand-in from stubs/ on a free port.
    public class ProgramTests
    {
        /// <summary>
        /// Joined with a literal backslash rather than Path.Combine; the full-report test compares
        /// this exact string with the location the program prints, so both must be spelled alike.
        /// </summary>
        static readonly string ReportFile = AppContext.BaseDirectory + "\\MediaServicesReport.txt";
        static readonly string ExampleAccount = Path.Combine(AppContext.BaseDirectory, "account");

        public ProgramTests()
        {
            // Without this, the no-report tests would see a file left by an earlier test, and the
            // append test would start from old text. File.Delete does not throw when the file is
            // absent.
            File.Delete(ReportFile);
        }

        [Fact]
        public void WrongArgumentCountPrintsUsageAndWritesNoReport()
        {
            // Only one argument is given, where the usage asks for two.
            string output = Run("contoso.example");

            Assert.Contains("Usage:\nMediaServicesReport.exe <AAD tenant domain> <REST API endpoint>", output);
            Assert.False(File.Exists(ReportFile));
        }

        [Fact]
        public void MalformedEndpointPrintsParseMessageAndWritesNoReport()
        {
            // "Invalid URI:" is how System.Uri's UriFormatException messages begin, so the program
            // prints the parse error's message first.
            string output = Run("contoso.example", "not a uri");

            Assert.StartsWith("Invalid URI:", output);
            Assert.False(File.Exists(ReportFile));
        }

        [Fact]
        public void ReportShowsEverySectionOfTheExampleAccount()
        {
            string output = Run("contoso.example", Serve(ExampleAccount));
            string report = File.ReadAllText(ReportFile);

            // The console output must begin with the whole report text, followed by the location
            // line checked next.
            Assert.StartsWith(report, output);
            Assert.EndsWith("Your reports is located at " + ReportFile + Environment.NewLine, output);
            // Each fragment must be found after the end of the previous match, so this fixes the
            // order of sections and entries but ignores any lines between them.
            AssertInOrder(report,
                "*              Account Information", "*              Encoding", "*              Streaming Endpoints",
                "*              Channels", "*              Jobs", "*              Asset Info",
                "========== Account Information ==========",
                "Media Services account name: 127",
                "Storage account: contosomedia, Default: True", "Storge bytes used: 52428800",
                "Storage account: contosoarchive, Default: False",
                "Tenant Domain: contoso.example",
                "========== Encoding ==========",
                "Media Reserved Units: 2, Type: S2",
                "Media Services account ID: 6f3c2a9e-1b7d-4c55-9a0e-2d8f4b1c7e60",
                "Max reservable Media Reserved Units: 25",
                "========== Streaming Endpoints ==========",
                "Endpoint name: default", "CDN enabled: True", "CDN profile: contoso-cdn",
                "Host name: contoso.streaming.example",
                "Endpoint name: backup", "CDN enabled: False", "Host name: contoso-backup.streaming.example",
                "========== Channels ==========",
                "Number of channels: 1", "Channel name: live1",
                "Preview URL: https://live1-preview.channel.example/preview",
                "Ingest URL: rtmp://live1.channel.example:1935/live/ingest1", "Protocol: RTMP", "Port: 1935",
                "Program Name: show42", "Manifest Name: show42.ism", "Archive Asset ID: nb:cid:UUID:a-archive42",
                "========== Jobs ==========",
                "Total jobs remembered: 3",
                "Job Name: Encode trailer", "Input Asset File: trailer.mov",
                "Name: H264 single bitrate", "Error message: Unsupported codec in trailer.mov",
                "Job Name: Encode intro", "Duration in seconds: 330",
                "Input Asset File: intro.srt", "Output Asset ID: nb:cid:UUID:a-intro-out",
                "Job Name: Thumbnails",
                "========== Asset Info ==========",
                "Total Assets: 4", "Total Access Policies: 2", "Total Locators: 3", "Total Filters: 1");
            // Exactly one such line each: the backup endpoint has CDN disabled and gets no profile
            // line, and only one task yields an error line.
            Assert.Single(report.Split('\n'), line => line.Contains("CDN profile:"));
            Assert.Single(report.Split('\n'), line => line.Contains("Error message:"));
        }

        [Fact]
        public void JobListShowsTheTenLatestEndTimesNewestFirst()
        {
            // Copies the whole example account so that every other set is still served, then
            // replaces only Jobs.json.
            string account = Directory.CreateTempSubdirectory("msr-jobs-").FullName;
            foreach (string file in Directory.GetFiles(ExampleAccount))
                File.Copy(file, Path.Combine(account, Path.GetFileName(file)));
            // Twelve jobs in shuffled order, created in the reverse order of their end times.
            File.WriteAllText(Path.Combine(account, "Jobs.json"), "[" + string.Join(",",
                Enumerable.Range(0, 12).Select(i => i * 5 % 12 + 1).Select(n =>
                    $"{{\"Name\":\"job{n:00}\",\"Created\":\"2026-01-{13 - n:00}T00:00:00Z\",\"EndTime\":\"2026-02-{n:00}T00:00:00Z\"}}")) + "]");

            // i*5%12+1 for i = 0..11 gives 1,6,11,4,9,2,7,12,5,10,3,8, each of 1..12 once. Job n
            // ends on February n but was created on January 13-n, so neither file order nor
            // creation order matches end-time order.
            Run("contoso.example", Serve(account));
            string[] lines = File.ReadAllLines(ReportFile);

            Assert.Contains("   Total jobs remembered: 12", lines);
            // Range(3,10) reversed is 12 down to 3: the ten latest end times, newest first, with
            // job01 and job02 dropped.
            Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(n => $"   Job Name: job{n:00}"),
                lines.Where(line => line.StartsWith("   Job Name: ")));
        }

        [Fact]
        public void SecondRunAppendsToTheReportFile()
        {
            string endpoint = Serve(ExampleAccount);

            Run("contoso.example", endpoint);
            string first = File.ReadAllText(ReportFile);
            Run("contoso.example", endpoint);

            // The first run's text must still be the file's opening text, so the second run
            // appended rather than overwrote.
            Assert.StartsWith(first, File.ReadAllText(ReportFile));
            Assert.Equal(2, File.ReadAllLines(ReportFile).Count(line => line.Contains("*** Report run")));
        }

        static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main is static, so the target is null, and its string[] goes inside an object[].
                // An exception thrown by Main arrives wrapped in TargetInvocationException.
                Assembly.Load("MediaServicesReport").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Console.SetOut is process-wide, so it is restored even when the program throws.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        // Starts the service's stand-in on a free loopback port and returns its endpoint once it
        // answers.
        static string Serve(string account)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string port = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
            string endpoint = "http://127.0.0.1:" + port + "/API";
            probe.Stop();
            MethodInfo service = Assembly.Load("MediaServicesApi").EntryPoint;
            new Thread(() => service.Invoke(null, new object[] { new[] { account, port } })) { IsBackground = true }.Start();
            using HttpClient http = new HttpClient();
            for (int tries = 0; ; tries++)
            {
                try
                {
                    // Any request that fails, including a 404, throws HttpRequestException, so the
                    // account folder must have Filters.json.
                    http.GetStringAsync(endpoint + "/Filters").GetAwaiter().GetResult();
                    return endpoint;
                }
                catch (HttpRequestException) when (tries < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        static void AssertInOrder(string text, params string[] expected)
        {
            int at = 0;
            foreach (string part in expected)
            {
                // Ordinal search from the end of the previous match, so one piece of text cannot
                // satisfy two expected fragments.
                int found = text.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, "Not found in order: " + part);
                at = found + part.Length;
            }
        }
    }
}
