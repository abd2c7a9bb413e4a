// Stand-in for the OFD creation service, which is not part of this project. It takes the client's
// form field "input" (a WebClientInputParam as JSON) and answers a WebClientOutputParam as UTF-8
// JSON. It knows only the invoice and marriage-certificate templates, and instead of laying out an
// OFD document it returns a plain UTF-8 text that lists the values it was sent.
using LibOfdCreatorParam;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace OfdCreatorServer
{
    public static class Program
    {
        //模板Guid -> 模板的页面
        private static readonly Dictionary<string, int[]> Templates = new Dictionary<string, int[]>
        {
            { "42967140-f282-4abc-9d64-53c72dad1657", new[] { 0, 1 } },//发票
            { "5041075d-a3d3-462e-b4b2-c3a9cfb18c8d", new[] { 0 } },//结婚证
        };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            WebApplication app = WebApplication.CreateBuilder(args).Build();
            app.MapPost("/", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                WebClientInputParam inputParam = JsonConvert.DeserializeObject<WebClientInputParam>(form["input"]);
                string responseStr = JsonConvert.SerializeObject(Create(inputParam));
                return Results.Text(responseStr, "application/json", Encoding.UTF8);
            });
            return app;
        }

        private static WebClientOutputParam Create(WebClientInputParam inputParam)
        {
            WebClientOutputParam outputParam = new WebClientOutputParam { ClientData = inputParam.ClientData };
            if (!Templates.TryGetValue(inputParam.TemplateGuid ?? string.Empty, out int[] pageIndexes))
            {
                outputParam.Message = "未知的模板: " + inputParam.TemplateGuid;
                return outputParam;
            }

            StringBuilder text = new StringBuilder();
            text.AppendLine("Template " + inputParam.TemplateGuid);
            foreach (WebClientPage page in inputParam.PageGroup)
            {
                if (!pageIndexes.Contains(page.TemplatePageIndex))
                {
                    outputParam.Message = "模板中没有页面: " + page.TemplatePageIndex;
                    return outputParam;
                }
                text.AppendLine("Page " + page.TemplatePageIndex);
                foreach (WebClientTextItem item in page.ListPageText)
                {
                    text.AppendLine(string.Format("Text {0} {1} {2} {3} {4}", item.Guid, item.ItemIndex, item.OffsetX, item.OffsetY, item.DataValue));
                }
                foreach (WebClientImageItem item in page.ListPageImage)
                {
                    text.AppendLine(string.Format("Image {0} {1}", item.Guid, Convert.FromBase64String(item.DataValue).Length));
                }
            }

            outputParam.OK = true;
            outputParam.OfdDocId = Guid.NewGuid().ToString();
            outputParam.OfdFileDataBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(text.ToString()));
            return outputParam;
        }
    }
}
