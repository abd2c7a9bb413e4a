/*
 * Checks field by field, by text guid, what InvoiceCreator and MarriageCertCreator put in their
 * requests. An invoice with up to eight goods fits on template page 0 as *221 rows. More goods go
 * to list pages, template page 1, of 26 rows each, and "（详见销货清单）" is put in *128 on the first
 * page. Image items appear only when the pictures are found in the working folder.
 */
using LibOfdCreatorParam;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WpfInvoiceClient;
using Xunit;

// The picture test changes the working folder, which the creators read the pictures from.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WpfInvoiceClient.Tests
{
    public class CreatorTests
    {
        /// <summary>
        /// Returns the DataValue of each text item with this guid, in list order, or an empty list
        /// when the guid is absent.
        /// </summary>
        private static List<string> Values(WebClientPage page, string guid)
        {
            return page.ListPageText.Where(o => o.Guid == guid).Select(o => o.DataValue).ToList();
        }

        [Fact]
        public void InvoiceWithUpToEightGoodsHasOnlyTheFirstPage()
        {
            WebClientInputParam none = new InvoiceCreator().Creat(0);
            Assert.Single(none.PageGroup);
            Assert.Equal(new[] { "（详见销货清单）" }, Values(none.PageGroup[0], "*128"));
            Assert.Empty(Values(none.PageGroup[0], "*221"));

            WebClientInputParam eight = new InvoiceCreator().Creat(8);
            WebClientPage page = Assert.Single(eight.PageGroup);
            Assert.Equal(0, page.TemplatePageIndex);
            Assert.Empty(Values(page, "*128"));
            Assert.Empty(Values(page, "*219"));
            // Eight goods fill rows with ItemIndex 0 to 7 on page 0 alone.
            Assert.Equal(Enumerable.Range(0, 8), page.ListPageText.Where(o => o.Guid == "*221").Select(o => o.ItemIndex));
        }

        [Fact]
        public void InvoiceWithMoreGoodsPutsThemOnListPages()
        {
            List<WebClientPage> pages = new InvoiceCreator().Creat(30).PageGroup;
            // With 30 goods there is a first page plus ceil(30/26) = 2 list pages.
            Assert.Equal(new[] { 0, 1, 1 }, pages.Select(o => o.TemplatePageIndex));
            Assert.Single(Values(pages[0], "*128"));
            Assert.Empty(Values(pages[0], "*221"));

            Assert.Equal(new[] { "2" }, Values(pages[1], "*197"));
            Assert.Equal(new[] { "1" }, Values(pages[1], "*199"));
            Assert.Equal(new[] { "2" }, Values(pages[2], "*199"));
            Assert.Equal(Enumerable.Range(1, 26).Select(o => o.ToString()), Values(pages[1], "*219"));
            Assert.Equal(new[] { "27", "28", "29", "30" }, Values(pages[2], "*219"));
            // ItemIndex restarts at 0 on each list page, so goods 27 to 30 take indexes 0 to 3.
            Assert.Equal(Enumerable.Range(0, 4), pages[2].ListPageText.Where(o => o.Guid == "*219").Select(o => o.ItemIndex));

            //小计下移一行,只有最后一页有总计
            Assert.Equal(6, pages[1].ListPageText.Single(o => o.Guid == "*241").OffsetY);
            Assert.Equal(0, pages[2].ListPageText.Single(o => o.Guid == "*241").OffsetY);
            foreach (string guid in new[] { "*237", "*251", "*253" })
            {
                Assert.Empty(Values(pages[1], guid));
                Assert.Single(Values(pages[2], guid));
            }

            List<WebClientPage> even = new InvoiceCreator().Creat(52).PageGroup;
            Assert.Equal(3, even.Count);
            // 52 goods fill exactly two list pages, and no empty third list page is added.
            Assert.Equal(26, Values(even[2], "*219").Count);
        }

        [Fact]
        public void ImageFieldsComeFromThePicturesInTheWorkingFolder()
        {
            Assert.Equal(new[] { "*40" }, new InvoiceCreator().Creat(0).PageGroup[0].ListPageImage.Select(o => o.Guid));
            Assert.Equal(new[] { "*13", "*31" }, new MarriageCertCreator().Creat().PageGroup[0].ListPageImage.Select(o => o.Guid).OrderBy(o => o));

            string folder = Directory.GetCurrentDirectory();
            // In an empty temporary folder no picture is found, and both creators leave
            // ListPageImage empty.
            string empty = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Directory.SetCurrentDirectory(empty);
                Assert.Empty(new InvoiceCreator().Creat(0).PageGroup[0].ListPageImage);
                Assert.Empty(new MarriageCertCreator().Creat().PageGroup[0].ListPageImage);
            }
            finally
            {
                // The folder is restored in finally, so later tests still find the pictures even
                // when an assertion fails.
                Directory.SetCurrentDirectory(folder);
                Directory.Delete(empty);
            }
        }
    }
}
