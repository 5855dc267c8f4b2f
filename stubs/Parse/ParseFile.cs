// Stands in for the Parse .NET SDK: ParseFile, bytes uploaded by POST /files/<name> and served from the URL the server gives back.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseFile
    {
        readonly byte[] data;

        public ParseFile(string name, byte[] data)
        {
            Name = name;
            this.data = data;
        }

        internal ParseFile(string name, Uri url)
        {
            Name = name;
            Url = url;
        }

        public string Name { get; private set; }
        public Uri Url { get; private set; }

        public async Task SaveAsync()
        {
            if (Url != null)
                return;
            var content = new ByteArrayContent(data);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            JsonObject answer = await ParseClient.RequestAsync(HttpMethod.Post, "files/" + Uri.EscapeDataString(Name), content);
            Name = (string)answer["name"];
            Url = new Uri((string)answer["url"]);
        }
    }
}
