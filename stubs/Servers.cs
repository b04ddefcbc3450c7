// Stand-in for the servers the app talks to (the app's own server, Baidu's OCR cloud and the
// text-recognition server), started in-process on 127.0.0.1. OCR runs Debian's tesseract (chi_sim).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace StandIns
{
    public static class Servers
    {
        // Starts the server on a free port and gives its address.
        public static string Start()
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.Urls.Add("http://127.0.0.1:0");

            // The app's own server.
            app.MapPost("/develop/word2/list", (HttpRequest r) => Rows(data["words"], "word", w => w == r.Form["word"]));
            app.MapGet("/develop/word2/list", () => Rows(data["words"], "word", w => true));
            app.MapPost("/develop/ciyu/like", (HttpRequest r) => Rows(data["ciyu"], "ci", c => c.Contains(r.Form["ci"])));
            app.MapPost("/develop/userinfo/list", (HttpRequest r) => Rows(data["users"], "phone", p => p == r.Form["phone"]));

            // Baidu's OCR cloud: the general route, a character list for each line read.
            app.MapPost("/rest/2.0/ocr/v1/general", async (HttpRequest r) =>
            {
                var lines = await Read(Convert.FromBase64String(r.Form["image"]));
                var result = new JsonArray(lines.Select(l => (JsonNode)new JsonObject
                {
                    ["words"] = l,
                    ["chars"] = new JsonArray(l.Select(c => (JsonNode)new JsonObject { ["char"] = c.ToString() }).ToArray()),
                }).ToArray());
                return Results.Text(new JsonObject { ["words_result_num"] = lines.Length, ["words_result"] = result }.ToJsonString(), "application/json");
            });

            // The text-recognition server.
            app.MapPost("/api/tr-run/", async (HttpRequest r) =>
            {
                using var file = new MemoryStream();
                await r.Form.Files["file"].CopyToAsync(file);
                var lines = await Read(file.ToArray());
                return Results.Text(new JsonObject { ["code"] = 200, ["lines"] = new JsonArray(lines.Select(l => (JsonNode)l).ToArray()) }.ToJsonString(), "application/json");
            });

            app.StartAsync().Wait();
            return app.Urls.First();
        }

        // The rows whose key passes, as {"total","rows","code"}.
        static IResult Rows(JsonNode table, string key, Func<string, bool> pass)
        {
            var rows = table.AsArray().Where(row => pass((string)row[key])).Select(row => row.DeepClone()).ToArray();
            return Results.Text(new JsonObject { ["total"] = rows.Length, ["rows"] = new JsonArray(rows), ["code"] = 200 }.ToJsonString(), "application/json");
        }

        // The lines tesseract reads in the picture, without spaces.
        static async Task<string[]> Read(byte[] image)
        {
            var file = Path.GetTempFileName();
            await File.WriteAllBytesAsync(file, image);
            var ocr = Process.Start(new ProcessStartInfo("tesseract") { ArgumentList = { file, "stdout", "-l", "chi_sim" }, RedirectStandardOutput = true, RedirectStandardError = true });
            var text = await ocr.StandardOutput.ReadToEndAsync();
            await ocr.WaitForExitAsync();
            File.Delete(file);
            return text.Split('\n').Select(l => string.Concat(l.Where(c => !char.IsWhiteSpace(c)))).Where(l => l.Length > 0).ToArray();
        }
    }
}
