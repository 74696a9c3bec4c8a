/*
 * Stand-in for the tablet cloud service (a host these machines lack): listens on
 * http://127.0.0.1:8765/ (or the prefix given as the first argument), writes every POSTed body to
 * received/<n>.json beside it, prints it and answers "OK".
 */
using System;
using System.IO;
using System.Net;

static class TabletCloud
{
    static void Main(string[] args)
    {
        HttpListener l = new HttpListener();
        l.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8765/");
        l.Start();
        Directory.CreateDirectory("received");
        Console.WriteLine("tablet cloud stand-in listening");
        for (int n = 1; ; n++)
        {
            HttpListenerContext c = l.GetContext();
            string body = new StreamReader(c.Request.InputStream).ReadToEnd();
            File.WriteAllText(Path.Combine("received", n + ".json"), body);
            Console.WriteLine(c.Request.HttpMethod + " " + c.Request.Url + " " + body);
            byte[] ok = System.Text.Encoding.ASCII.GetBytes("OK");
            c.Response.OutputStream.Write(ok, 0, ok.Length);
            c.Response.Close();
        }
    }
}
