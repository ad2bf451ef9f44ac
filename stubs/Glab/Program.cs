// Stand-in for the lab system ("Glab"): serves its lab departments, tests and instruments from
// data.json as {"Data":[{"Key":1,"Value":"Chemistry"},...]}.
using System.Text.Json.Nodes;

namespace Glab
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var app = Build(args);
            app.Run();
        }

        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            foreach (var list in new[] { "lab-departments", "tests", "instruments" })
            {
                app.MapGet("/api/" + list, () => Results.Content("{\"Data\":" + data[list].ToJsonString() + "}", "application/json"));
            }
            return app;
        }
    }
}
