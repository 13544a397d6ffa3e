// Stand-in for the valnelix.net lyrics service, which the program reaches through http_proxy: it answers
// /api/Service.ashx from catalogue.xml and serves the photos that the catalogue names (blank placeholders).
// requestHash goes unchecked: the program's secret is a placeholder.
using System.Text;
using System.Xml.Linq;

WebApplication app = WebApplication.Create(args);
XElement catalogue = XElement.Load(Path.Combine(AppContext.BaseDirectory, "catalogue.xml"));

// The program's Base64 variant writes '/', '+' and '=' as _A_, _B_ and _C_.
string Decode(string value) => Encoding.UTF8.GetString(Convert.FromBase64String(value.Replace("_A_", "/").Replace("_B_", "+").Replace("_C_", "=")));
bool Matches(XElement song, string name, string value) => string.Equals((string)song.Attribute(name), value, StringComparison.OrdinalIgnoreCase);

app.MapGet("/api/Service.ashx", (string artist, string title) =>
{
    XElement content = new XElement("content");
    XElement song = catalogue.Elements("song").FirstOrDefault(s => Matches(s, "artist", Decode(artist)) && Matches(s, "title", Decode(title)));
    if (song != null)
        content.Add(new XElement("lyricsURL", (string)song.Attribute("lyricsURL")),
            new XElement("photoURL", (string)song.Attribute("photoURL")),
            new XElement("lyricsTeaser", song.Value),
            new XElement("correctArtist", (string)song.Attribute("artist")),
            new XElement("correctTitle", (string)song.Attribute("title")));
    return Results.Text(new XElement("response", content).ToString(), "text/xml", Encoding.UTF8);
});

app.MapFallback("{*path}", (HttpRequest request) =>
{
    string url = "http://" + request.Host + request.Path;
    return catalogue.Elements("song").Any(s => (string)s.Attribute("photoURL") == url)
        ? Results.File(Path.Combine(AppContext.BaseDirectory, "photo.png"), "image/png")
        : Results.NotFound();
});

app.Run();
