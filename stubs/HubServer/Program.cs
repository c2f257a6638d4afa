// Stand-in for the company's hub server (the ASMX web service the app reaches at {UrlHub}/ws_inflorhub/ws_inflorhub.asmx):
// listens on 127.0.0.1 only and hands each SOAP call to Hub, which answers from its data folder.
// Start: dotnet run --project stubs/HubServer -- <port> <dataFolder>
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace HubServer
{
    public class Program
    {
        public const string Caminho = "/ws_inflorhub/ws_inflorhub.asmx";

        public static void Main(string[] args)
        {
            var app = Inicia(int.Parse(args[0]), args[1]);
            Console.WriteLine($"Hub em {app.Urls.First()}{Caminho} (dados: {System.IO.Path.GetFullPath(args[1])})");
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts the hub on 127.0.0.1 and returns once it listens; port 0 takes a free port, app.Urls tells which.
        /// </summary>
        public static WebApplication Inicia(int porta, string pastaDados)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{porta}");
            var app = builder.Build();
            var hub = new Hub(pastaDados);

            app.MapPost(Caminho, async (HttpRequest requisicao) =>
            {
                var envelope = await XDocument.LoadAsync(requisicao.Body, LoadOptions.None, requisicao.HttpContext.RequestAborted);
                var (status, resposta) = hub.Atende(envelope);
                return Results.Content(resposta, "text/xml; charset=utf-8", null, status);
            });
            app.Start();
            return app;
        }
    }
}
