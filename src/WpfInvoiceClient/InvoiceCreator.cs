/*
 * Builds the fill request for an invoice template: a first page, plus goods-list pages when the
 * goods list is too long for the first page. Creat works out the page count from the goods count,
 * then calls CreateFirstPage and CreateGoodInfoPage in page order. Each of those adds fixed sample
 * text items and asks GetGoodsInfo for one row of goods cells per item; goods pages also append
 * the block from CreateGoodInfoSummary. The first page embeds a QR code image read from disk as
 * base64 when that file exists. No fields change between calls, so Creat can be called repeatedly
 * and returns a new object each time.
 */
using LibOfdCreatorParam;
using System;
using System.Collections.Generic;

namespace WpfInvoiceClient
{
    //生成发票内容的creator
    class InvoiceCreator
    {
        /// <summary>
        /// Identifies on the server which OFD template the pages built here fill.
        /// </summary>
        private string TemplateGuid = "42967140-f282-4abc-9d64-53c72dad1657";
        /// <summary>
        /// Most goods rows the first page holds; any larger count moves every row onto goods-list
        /// pages, which hold up to the count below each.
        /// </summary>
        private int FirstPage_MaxGoodsInfoCount = 8;
        private int GoodsInfoPage_MaxGoodsInfoCount = 26;

        /// <summary>
        /// Relative path, so it resolves against the process working directory; if the file is
        /// missing the first page simply has no image.
        /// </summary>
        private string _qrFilePath = "./发票二维码.png";

        /// <summary>
        /// Applied as OffsetY to the summary cells of goods pages other than the last, pushing them
        /// one row down.
        /// </summary>
        private float _goodInfoLineHeight = 6;

        //根据输入条件，生成发票内容的WebClientInputParam结构
        //goodsInfoCount = 0表示无货物清单
        public WebClientInputParam Creat(int goodsInfoCount)
        {
            //TemplateGuids、Creat()这个函数内容应该发到服务器没才对，这里为演示方便写在客户端
            WebClientInputParam inputParam = new WebClientInputParam();
            // The request is filled in page order: the first page always comes first in PageGroup,
            // followed by goods pages numbered from 1.
            inputParam.TemplateGuid = TemplateGuid;
            inputParam.ClientData = "客户端发送的tag数据";
            inputParam.PageGroup = new List<WebClientPage>();

            //一张发票的信息为 第一页+若干个货物信息页

            //不同的货物信息条数，第一页能显示的货物信息条数不同，后续页面的货物信息条数也不同
            int totalPageCount = 0;
            // Up to 8 goods fit on a single page. Above that the total is one first page plus
            // ceil(goods / 26) goods pages: 30 goods gives 30 / 26 = 1, the remainder 4 adds one,
            // and the first page makes 3; 52 goods gives 2 with no remainder, so 3 as well. A
            // negative count also takes the one-page branch.
            if (goodsInfoCount <= FirstPage_MaxGoodsInfoCount)
            {
                totalPageCount = 1;
            }
            else
            {
                totalPageCount = goodsInfoCount / GoodsInfoPage_MaxGoodsInfoCount;
                if (goodsInfoCount % GoodsInfoPage_MaxGoodsInfoCount != 0) totalPageCount++;
                totalPageCount++;
            }


            if (totalPageCount == 1)
            {
                //没有货物信息页，只有一个页面，货物信息直接填到第一页
                //有货物信息时，把货物信息条数赋值进去
                //无货物信息时，在第一页上打印小字“详见销售清单”
                WebClientPage firstPage = CreateFirstPage(goodsInfoCount);
                inputParam.PageGroup.Add(firstPage);
            }
            else
            {
                //创建第一页
                WebClientPage firstPage = CreateFirstPage(0);
                // The first page was built with a count of 0, so it holds the see-list note and no
                // goods rows; every row goes on the goods pages.
                inputParam.PageGroup.Add(firstPage);

                //创建若干货物信息页
                for (int i = 1; i < totalPageCount; i++)
                {
                    // Goods pages start at i = 1, so page i covers rows of the whole list starting
                    // at (i - 1) * 26: page 1 starts at 0, page 2 at 26.
                    int goodInfoStart = (i - 1) * GoodsInfoPage_MaxGoodsInfoCount;

                    int goodInfoCountForThisPage = GoodsInfoPage_MaxGoodsInfoCount;
                    bool isLastPage = (i == (totalPageCount - 1));
                    if (isLastPage)
                    {
                        // The last page takes the remainder, and a zero remainder means that page
                        // is full: 30 goods leaves 4 for page 2, while 52 goods leaves 26.
                        goodInfoCountForThisPage = goodsInfoCount % GoodsInfoPage_MaxGoodsInfoCount;
                        if (goodInfoCountForThisPage == 0) goodInfoCountForThisPage = GoodsInfoPage_MaxGoodsInfoCount;
                    }
                    // totalPageCount - 1 passes the number of goods pages only, excluding the
                    // first page, so goods pages are labelled 1 to N of N.
                    WebClientPage goodInfoPage = CreateGoodInfoPage(totalPageCount - 1, i, goodInfoStart, goodInfoCountForThisPage, isLastPage);
                    inputParam.PageGroup.Add(goodInfoPage);
                }
            }

            return inputParam;
        }



        //TemplatePageIndex=0; 
        private WebClientPage CreateFirstPage(int goodsInfoCount)
        {
            WebClientPage page = new WebClientPage();
            // Template page 0 is the invoice face; its text and image cells are addressed by the
            // Guid strings below.
            page.TemplatePageIndex = 0;

            //图像元素，客户端加载二维码图像，发送到服务器，填到模板相应位置
            if (System.IO.File.Exists(_qrFilePath))
            {
                //以base64编码，以文本方式被json序列化
                string qrImageBase64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(_qrFilePath));

                // The image item exists only when the QR file was found, so this page may carry no
                // images at all.
                WebClientImageItem imageItem = new WebClientImageItem();
                imageItem.Guid = "*40";
                imageItem.DataValue = qrImageBase64;

                page.ListPageImage.Add(imageItem);
            }

            //头部标题
            WebClientTextItem textItem = new WebClientTextItem { Guid = "*42", DataValue = "北京市电子发票OFD专票" };
            page.ListPageText.Add(textItem);

            //基本信息
            textItem = new WebClientTextItem { Guid = "*134", DataValue = "435230623" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*120", DataValue = "1320465076325" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*122", DataValue = "546036346" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*124", DataValue = "2020年05月26日" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*126", DataValue = "39506-01229036346736" };
            page.ListPageText.Add(textItem);

            //买方信息
            textItem = new WebClientTextItem { Guid = "*110", DataValue = "示例股份科技公司" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*112", DataValue = "6042036037098M" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*114", DataValue = "北京市西城区188号楼14层18层 010-562325323" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*116", DataValue = "中国工商银行北京大兴桥支行3406530583636" };
            page.ListPageText.Add(textItem);

            //密码区
            textItem = new WebClientTextItem { Guid = "*118", DataValue = "0011--9<+4-+/8+>-0<1<>157731\r\n<+/66/>8*//1+>75-36+99600178\r\n99*160///7-25/*<8>34+02>/-24\r\n892577>8548+690161611992<795" };
            page.ListPageText.Add(textItem);

            //卖方信息
            textItem = new WebClientTextItem { Guid = "*136", DataValue = "货物出口总公司" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*138", DataValue = "074034032572312" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*140", DataValue = "重庆市哪个区某条路123号 电话432985592" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*142", DataValue = "重庆市中国银行市北支行" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*144", DataValue = "备注：这次开的是OFD专用票" };
            page.ListPageText.Add(textItem);

            //税额 票总金额 大写，
            textItem = new WebClientTextItem { Guid = "*251", DataValue = "¥34.53" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*253", DataValue = "¥976.3" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*86", DataValue = "壹万元零陆仟捌分整" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*90", DataValue = "¥186234.30" };
            page.ListPageText.Add(textItem);

            //底部
            textItem = new WebClientTextItem { Guid = "*146", DataValue = "李收款" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*148", DataValue = "刘复核" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*150", DataValue = "张开票" };
            page.ListPageText.Add(textItem);

            //明细条数
            if (goodsInfoCount == 0)
            {
                // A count of 0 prints the see-list note in the goods area instead of rows; a
                // negative count adds neither the note nor any rows.
                textItem = new WebClientTextItem { Guid = "*128", DataValue = "（详见销货清单）" };
                page.ListPageText.Add(textItem);
            }
            else
            {
                // Each row asks GetGoodsInfo for fresh cell items without the serial number cell,
                // which the first page does not show.
                for (int i = 0; i < goodsInfoCount; i++)
                {
                    List<WebClientTextItem> goodInfoList = GetGoodsInfo(true, i);

                    if (i != 0)
                    {
                        //因为第一条货物就在模板里面，第二条货物以外的需要自行指定y轴偏移量。
                        goodInfoList.ForEach(o => o.ItemIndex = i);
                    }
                    // Row 0 keeps the default ItemIndex of 0 and uses the cell positions drawn in
                    // the template; row 3 gets ItemIndex 3 on all its cells.
                    page.ListPageText.AddRange(goodInfoList);
                }
            }

            return page;
        }


        //TemplatePageIndex=1;
        //totalPageCount，第i面，大于第i项货物信息的总数量i - 1
        private WebClientPage CreateGoodInfoPage(int totalPageCount, int pageIndex, int goodInfoStart,
                                                    int goodInfoCount, bool isLastPage)
        {
            WebClientPage page = new WebClientPage();
            // Template page 1 is the goods-list layout; the cells below fill its header, page
            // numbering, rows, summary and footer.
            page.TemplatePageIndex = 1;
            WebClientTextItem textItem = new WebClientTextItem { Guid = "*189", DataValue = "示例公司货物清单页" };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*191", DataValue = "ukey1000套" };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*193", DataValue = "4723523523" };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*195", DataValue = "9674574" };
            page.ListPageText.Add(textItem);

            // *197 receives the goods-page count and *199 this page's number among goods pages:
            // for 30 goods the two goods pages show 2 and 1, then 2 and 2.
            textItem = new WebClientTextItem { Guid = "*197", DataValue = totalPageCount.ToString() };
            page.ListPageText.Add(textItem);
            textItem = new WebClientTextItem { Guid = "*199", DataValue = pageIndex.ToString() };
            page.ListPageText.Add(textItem);

            // i is the row position on this page and feeds ItemIndex, so it restarts at 0 on every
            // page. goodInfoIndex is the position in the whole list and feeds the printed serial
            // number. On page 2 of a 30-goods invoice, i = 0 gives goodInfoIndex 26 and serial 27.
            for (int i = 0; i < goodInfoCount; i++)
            {
                int goodInfoIndex = (i + goodInfoStart);
                List<WebClientTextItem> goodInfoList = GetGoodsInfo(false, goodInfoIndex);

                if (i != 0)
                {
                    //因为第一条货物就在模板里面，第二条货物以外的需要自行指定y轴偏移量。
                    goodInfoList.ForEach(o => o.ItemIndex = i);
                }

                page.ListPageText.AddRange(goodInfoList);
            }


            // The summary block follows the rows; whether it includes the total cells depends on
            // isLastPage.
            List<WebClientTextItem> summaryList = CreateGoodInfoSummary(goodInfoStart, goodInfoCount, isLastPage);
            page.ListPageText.AddRange(summaryList);


            textItem = new WebClientTextItem { Guid = "*257", DataValue = "粮食储备！！！" };
            page.ListPageText.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*261", DataValue = "2020年05月26日" };
            page.ListPageText.Add(textItem);

            return page;
        }

        //TemplatePageIndex=1;
        //isLastPage，是否货物信息页的最后一页

        //isLastPage->一并打印总计，
        //isLastPage == false ->小计 的Y位置要向下偏一格；折扣和总计隐藏
        private List<WebClientTextItem> CreateGoodInfoSummary(int goodInfoStart, int goodInfoCount, bool isLastPage)
        {
            // Subtotal and discount cells, six in all, are added on every goods page; only the
            // last page adds the three total cells after them.
            List<WebClientTextItem> list = new List<WebClientTextItem>();

            WebClientTextItem textItem = new WebClientTextItem { Guid = "*241", DataValue = "小计" };
            list.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*243", DataValue = "¥352.09" };
            list.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*245", DataValue = "¥349.19" };
            list.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*239", DataValue = "折扣" };
            list.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*247", DataValue = "¥843.3" };
            list.Add(textItem);

            textItem = new WebClientTextItem { Guid = "*249", DataValue = "¥21.3" };
            list.Add(textItem);


            // The offset loop runs only when isLastPage is false and touches the six cells already
            // in the list; on the last page no summary cell is shifted.
            if (isLastPage)
            {
                textItem = new WebClientTextItem { Guid = "*237", DataValue = "总计" };
                list.Add(textItem);

                // *251 and *253 are also filled on the first page, so the same cell ids are used
                // on both template pages.
                textItem = new WebClientTextItem { Guid = "*251", DataValue = "¥34.53" };
                list.Add(textItem);
                textItem = new WebClientTextItem { Guid = "*253", DataValue = "¥976.3" };
                list.Add(textItem);
            }
            else
            {
                //小计y坐标向下偏移一行，否则会和上面货物的最后一行文字重叠
                list.ForEach(o => o.OffsetY = _goodInfoLineHeight);
            }

            return list;
        }

        private List<WebClientTextItem> GetGoodsInfo(bool isFristPage, int goodsIndex)
        {
            // Returns a new list of new items on each call, so callers can set ItemIndex on one
            // row without touching any other row; it holds 8 cells for the first page and 9 for
            // goods pages.
            List<WebClientTextItem> list = new List<WebClientTextItem>();
            WebClientTextItem textItem;

            //商品序号(货物信息第一页隐藏该项)
            if (isFristPage == false)
            {
                // Serial numbers are one-based: goodsIndex 0 prints 1, goodsIndex 26 prints 27.
                textItem = new WebClientTextItem { Guid = "*219", DataValue = (goodsIndex + 1).ToString() };
                list.Add(textItem);
            }

            //项目名称
            textItem = new WebClientTextItem { Guid = "*221", DataValue =  "大米 小麦" };
            // Every row carries the same sample values; only the serial number varies with
            // goodsIndex.
            list.Add(textItem);
            //规格型号
            textItem = new WebClientTextItem { Guid = "*223", DataValue = "优级" };
            list.Add(textItem);
            //单位
            textItem = new WebClientTextItem { Guid = "*225", DataValue = "千克" };
            list.Add(textItem);
            //数量
            textItem = new WebClientTextItem { Guid = "*227", DataValue = "789" };
            list.Add(textItem);
            //单价
            textItem = new WebClientTextItem { Guid = "*229", DataValue = "58.97" };
            list.Add(textItem);
            //金额
            textItem = new WebClientTextItem { Guid = "*231", DataValue = "321.7" };
            list.Add(textItem);
            //税率
            textItem = new WebClientTextItem { Guid = "*233", DataValue = "95.6%" };
            list.Add(textItem);
            //税额
            textItem = new WebClientTextItem { Guid = "*235", DataValue = "832" };
            list.Add(textItem);

            return list;
        }
    }
}
