// Stand-in for the add-in's web API, the maker's licence server: it verifies the licence key
// (auth_token), so this stand-in refuses every request, with the error body that ApiCall reads.
// Usage: ApiServer.exe [prefix], by default http://localhost:5780/ (where ApiBaseUrl points).
using System;
using System.Net;
using System.Text;

namespace ApiServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://localhost:5780/");
            listener.Start();
            Console.WriteLine("Refusing every licence key at " + string.Join(" ", listener.Prefixes));
            var body = Encoding.UTF8.GetBytes("{\"errors\":[{\"message\":\"License key not valid\",\"description\":\"The license key could not be verified.\"}]}");
            while (true)
            {
                var context = listener.GetContext();
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + ": 401");
                context.Response.StatusCode = 401;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
