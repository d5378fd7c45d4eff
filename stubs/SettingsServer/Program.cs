// Stand-in for the remote-settings server: answers every GET on 127.0.0.1, at the port it is
// given, with the XML file settings.xml that lies beside it.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class SettingsServer
{
    public static HttpListener Start(int port)
    {
        string file = Path.Combine(AppContext.BaseDirectory, "settings.xml");
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                byte[] body = Encoding.UTF8.GetBytes(File.ReadAllText(file));
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        Start(port);
        Console.WriteLine("Settings server on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }
}
