/*
 * Data shapes the WPF client serializes to JSON and posts to the OFD generation server, plus the
 * shape it deserializes from the reply. A request names a template and carries a list of pages.
 * Each page points at one template page by index and lists text and image fill items. Items are
 * matched to template cells by their Guid string and filled with DataValue. The reply carries a
 * success flag, a message, document data and the echoed client tag.
 */
using System;
using System.Collections.Generic;

namespace LibOfdCreatorParam
{
    public class WebClientInputParam
    {
        //客户端的数据，直接返回给客户端
        public string ClientData { get; set; }

        //需要生成的ofd版式文档的模板Guid
        public string TemplateGuid { get; set; }

        //填充到模板中的页面信息组
        public List<WebClientPage> PageGroup { get; set; }
    }

    //同OFD的模板的页面，定义生成的文档一页的数据
    public class WebClientPage
    {
        /// <summary>
        /// Zero-based page of the template this page is built from; the creators in this document
        /// use 0 for a first page and 1 for goods-list pages.
        /// </summary>
        public int TemplatePageIndex { get; set; }

        //文字填充项列表
        public List<WebClientTextItem> ListPageText { get; set; } = new List<WebClientTextItem>();

        //图像填充项列表
        public List<WebClientImageItem> ListPageImage { get; set; } = new List<WebClientImageItem>();
    }

    //对应模板中的文字单元
    public class WebClientTextItem
    {
        public int ItemIndex { get; set; }

        public float OffsetX { get; set; }

        public float OffsetY { get; set; }

        public string Guid { get; set; }

        public string Name_CN { get; set; }

        public string Define { get; set; }

        public string Name_EN { get; set; }

        public string ShortName { get; set; }

        //需要填充的数据
        public string DataValue { get; set; }
    }

    //对应模板中的图像单元
    public class WebClientImageItem
    {
        public string Guid { get; set; }

        public string Name_CN { get; set; }

        public string Define { get; set; }

        public string Name_EN { get; set; }

        public string ShortName { get; set; }

        //需要填充的数据
        public string DataValue { get; set; }

        //图像文件的扩展名。
        public string ImageExt { get; set; }
    }


    //提交模板的文字图像填充信息后，返回的结果
    public class WebClientOutputParam
    {
        public bool OK { get; set; }

        public string Message { get; set; }

        public string OfdDocId { get; set; }

        public string OfdFileDataBase64 { get; set; }

        public string ClientData { get; set; }

        public string ServerData { get; set; }
    }
}
