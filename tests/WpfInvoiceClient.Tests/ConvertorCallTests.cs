/*
 * Starts the OFD creation service from OfdCreatorServer.Program once per test class and sends it
 * the requests built by the creators through OfdConvertorCall. The service answers with a UTF-8
 * text holding one "Text guid index offsetX offsetY value" line per text item and one "Image guid
 * byteCount" line per image, which the tests search.
 */
using LibOfdCreatorParam;
using Microsoft.AspNetCore.Builder;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WpfInvoiceClient;
using Xunit;

namespace WpfInvoiceClient.Tests
{
    //在本机空闲端口上启动stubs中的OFD生成服务替身
    public class OfdCreatorServerFixture : IAsyncLifetime
    {
        private WebApplication _app;

        public string Url { get; private set; }

        public async Task InitializeAsync()
        {
            // Port 0 lets the system pick a free port, so the real address is only known after
            // StartAsync and is read from Urls.
            _app = OfdCreatorServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await _app.StartAsync();
            Url = _app.Urls.First();
        }

        public async Task DisposeAsync()
        {
            await _app.StopAsync();
        }
    }

    public class ConvertorCallTests : IClassFixture<OfdCreatorServerFixture>
    {
        private readonly OfdCreatorServerFixture _server;

        public ConvertorCallTests(OfdCreatorServerFixture server)
        {
            _server = server;
        }

        //如MainWindow.CreateOfdFile那样调用,返回成功结果中的文件内容
        private string PostAndReadFile(WebClientInputParam inputParam)
        {
            OfdConvertorCall call = new OfdConvertorCall { HttpServerUrl = _server.Url };
            call.ConvertorCall(inputParam, out WebClientOutputParam ofdOutputParam);
            // The service's Message, such as an unknown template or page index, becomes the
            // failure text.
            Assert.True(ofdOutputParam.OK, ofdOutputParam.Message);
            Assert.Equal(inputParam.ClientData, ofdOutputParam.ClientData);
            string file = Encoding.UTF8.GetString(Convert.FromBase64String(ofdOutputParam.OfdFileDataBase64));
            foreach (WebClientTextItem item in inputParam.PageGroup.SelectMany(o => o.ListPageText))
            {
                Assert.Contains(item.DataValue, file);
            }
            return file;
        }

        [Fact]
        public void InvoiceIsCreatedByTheService()
        {
            string file = PostAndReadFile(new InvoiceCreator().Creat(30));
            // Goods row 30 is the fourth row, ItemIndex 3, on the last list page, so its line ends
            // in 30.
            Assert.Contains("Text *219 3 0 0 30", file);
            // The trailing space keeps *40 from matching a longer guid such as *400. The byte
            // count after it depends on the picture file.
            Assert.Contains("Image *40 ", file);
        }

        [Fact]
        public void MarriageCertificateIsCreatedByTheService()
        {
            string file = PostAndReadFile(new MarriageCertCreator().Creat());
            Assert.Contains("Image *13 ", file);
            Assert.Contains("Image *31 ", file);
        }

        [Fact]
        public void CallWhereNothingListensThrows()
        {
            // Binding port 0 and then stopping the listener gives a port that is closed, so the
            // connection is refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            OfdConvertorCall call = new OfdConvertorCall { HttpServerUrl = "http://127.0.0.1:" + port + "/" };
            Assert.ThrowsAny<WebException>(() => call.ConvertorCall(new MarriageCertCreator().Creat(), out WebClientOutputParam ofdOutputParam));
        }
    }
}
