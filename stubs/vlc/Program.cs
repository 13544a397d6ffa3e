// Stand-in for VLC with its old HTTP interface: a process named vlc that serves
// http://localhost:8080/gs_now_playing.html as VLC renders SetupHelper's template:
// "Artist - Title | file:///..." for the track given on its command line (artist, title, file path),
// " -  | " when it plays nothing.
using System.Net;
using System.Text;

string page = args.Length == 3 ? string.Format("{0} - {1} | {2}", args[0], args[1], new Uri(Path.GetFullPath(args[2])).AbsoluteUri) : " -  | ";
HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://localhost:8080/");
listener.Start();
Console.WriteLine("vlc serves \"{0}\"; Ctrl+C stops it.", page);
while (true)
{
    HttpListenerContext context = listener.GetContext();
    byte[] body = Encoding.UTF8.GetBytes(page);
    if (context.Request.Url.AbsolutePath != "/gs_now_playing.html")
    {
        context.Response.StatusCode = 404;
        body = new byte[0];
    }
    context.Response.ContentType = "text/html; charset=utf-8";
    context.Response.OutputStream.Write(body, 0, body.Length);
    context.Response.Close();
}
