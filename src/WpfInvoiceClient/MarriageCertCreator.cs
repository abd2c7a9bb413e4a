/*
 * Builds the fill request for a one-page certificate template. Creat wraps a single page made by
 * CreateFirstPage. That page fills template page 0 with fixed sample text cells, a date taken from
 * the clock, and up to two images read from disk as base64.
 */
using LibOfdCreatorParam;
using System;
using System.Collections.Generic;

namespace WpfInvoiceClient
{
    class MarriageCertCreator
    {
        /// <summary>
        /// Identifies the template on the server; the Guid-keyed cells filled below belong to its
        /// page 0.
        /// </summary>
        private string TemplateGuid = "5041075d-a3d3-462e-b4b2-c3a9cfb18c8d";
        /// <summary>
        /// Both image paths are relative, so they resolve against the working directory; a missing
        /// file leaves its image out without any error.
        /// </summary>
        private string _qrFilePath = "./结婚证二维码.png";
        private string _photoFilePath = "./结婚证合影.png";

        //根据输入条件，生成结婚证内容的WebClientInputParam结构
        public WebClientInputParam Creat()
        {
            // Each call builds a new request with exactly one page, so no page-count logic is
            // needed here.
            WebClientInputParam inputParam = new WebClientInputParam();

            inputParam.TemplateGuid = TemplateGuid;
            inputParam.ClientData = "客户端发送的tag数据";
            inputParam.PageGroup = new List<WebClientPage>();

            //一页，第一页
            WebClientPage firstPage = CreateFirstPage();
            inputParam.PageGroup.Add(firstPage);

            return inputParam;
        }


        //TemplatePageIndex=0; 
        private WebClientPage CreateFirstPage()
        {
            WebClientPage page = new WebClientPage();
            page.TemplatePageIndex = 0;
            //结婚证中的文本内容，替换成你能实际解析ofd模板得到的字段guid

            //结婚证编发机关
            WebClientTextItem textItem = new WebClientTextItem { Guid = "*5", DataValue = "周呜呜" };
            page.ListPageText.Add(textItem);
            //结婚证编发日期
            textItem = new WebClientTextItem { Guid = "*7", DataValue = DateTime.Now.ToString("yyyy-MM-dd") };
            page.ListPageText.Add(textItem);
            //结婚证证号
            textItem = new WebClientTextItem { Guid = "*9", DataValue = "J330302-2020-1234567" };
            page.ListPageText.Add(textItem);

            //结婚证ofd电子证照章
            textItem = new WebClientTextItem { Guid = "*11", DataValue = "山东省民政厅颁发的电子证照" };
            page.ListPageText.Add(textItem);

            //结婚证申请人信息
            textItem = new WebClientTextItem { Guid = "*15", DataValue = "张一三" };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*17", DataValue = "中国籍" };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*19", DataValue = "1998-09-08" };
            page.ListPageText.Add(textItem);
            //身份证标签后面有一比较多空格，要配合实际调整。
            textItem = new WebClientTextItem { Guid = "*21", DataValue = "3700000000002020" };
            page.ListPageText.Add(textItem);

            //配偶信息
            textItem = new WebClientTextItem { Guid = "*23", DataValue = "李二四" };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*25", DataValue = "韩国" };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*27", DataValue = "1999-12-02" };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*29", DataValue = "49000000001999" };
            page.ListPageText.Add(textItem);

            //二维码图像
            if (System.IO.File.Exists(_qrFilePath))
            {
                // Images are added QR first, then the photo, each only if its file exists, so
                // ListPageImage may hold zero, one or two items.
                string qrImageBase64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(_qrFilePath));
                WebClientImageItem imageItem = new WebClientImageItem();
                imageItem.Guid = "*31";
                imageItem.DataValue = qrImageBase64;

                page.ListPageImage.Add(imageItem);
            }

            //两人的照片
            if (System.IO.File.Exists(_photoFilePath))
            {
                string photoBase64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(_photoFilePath));
                WebClientImageItem imageItem = new WebClientImageItem();
                imageItem.Guid = "*13";
                imageItem.DataValue = photoBase64;

                page.ListPageImage.Add(imageItem);
            }

            return page;
        }


    }
}
