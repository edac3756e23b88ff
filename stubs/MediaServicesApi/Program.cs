// Stand-in for the Media Services REST service, which can't be reached here. Usage:
// MediaServicesApi <account folder> <port>. Answers GET /API/<SetName> on 127.0.0.1 with the
// file <SetName>.json of the account folder, and 404 for a set the folder doesn't have.
using System;
using System.IO;
using System.Net;

string folder = args[0];
HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + args[1] + "/API/");
listener.Start();
Console.WriteLine("Serving " + Path.GetFullPath(folder) + " at http://127.0.0.1:" + args[1] + "/API");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    string file = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath) + ".json");
    if (File.Exists(file))
    {
        byte[] body = File.ReadAllBytes(file);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(body, 0, body.Length);
    }
    else
        context.Response.StatusCode = 404;
    context.Response.Close();
}
