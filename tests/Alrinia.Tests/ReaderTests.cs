using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using valtara.Business.ReadingStats;
using Xunit;

namespace Alrinia.Tests
{
    public class ReaderTests
    {
        // A PDF of the given page sizes (points), with a correct cross-reference table.
        private static byte[] MakePdf(params (int Width, int Height)[] pages)
        {
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null };
            var kids = new StringBuilder();
            foreach (var (width, height) in pages)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + width + " " + height + "] >>");
                kids.Append(objects.Count + " 0 R ");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Length + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        // The pack stream as StreamRegistry holds it once Register has turned the file into memory
        // (that turn is a hidden body the stand-in does not run).
        private static int HoldInRegistry(byte[] bytes)
        {
            var streams = (Dictionary<int, MemoryStream>)typeof(StreamRegistry).GetField("dict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            int number = 1000 + streams.Count;
            streams.Add(number, new MemoryStream(bytes));
            return number;
        }

        [Fact]
        public void PdfPackOpensThroughTheRendererWithItsPagesAndSizes()
        {
            byte[] pdf = MakePdf((200, 300), (400, 100));
            int number = HoldInRegistry(pdf);
            var renderer = new PageRenderer();

            IntPtr document = renderer.OpenDocument((IntPtr)number, "1", "0", "", "", StreamRegistry.Find(number).Length);

            Assert.NotEqual(IntPtr.Zero, document);
            Point2D first = renderer.GetPageSize(document, 0);
            Point2D second = renderer.GetPageSize(document, 1);
            Assert.Equal((200.0, 300.0), (first.X, first.Y));
            Assert.Equal((400.0, 100.0), (second.X, second.Y));
            Assert.Equal((0.0, 0.0), (renderer.GetPageSize(document, 2).X, renderer.GetPageSize(document, 2).Y));
            IntPtr page = renderer.LoadPage(document, 1);
            Assert.NotEqual(IntPtr.Zero, page);
            renderer.ClosePage(page);
            renderer.CloseDocument(document);
            StreamRegistry.Unregister(number);
        }

        [Fact]
        public void PdfPackThatIsNoPdfDoesNotOpen()
        {
            int number = HoldInRegistry(Encoding.ASCII.GetBytes("not a pdf at all"));
            var renderer = new PageRenderer();

            IntPtr document = renderer.OpenDocument((IntPtr)number, "1", "0", "", "", StreamRegistry.Find(number).Length);

            Assert.Equal(IntPtr.Zero, document);
            Assert.Equal(0.0, renderer.GetPageSize(document, 0).X);
            StreamRegistry.Unregister(number);
        }

        // An EPUB as the reader finds it after extraction: the archive is made and unpacked here.
        private static string MakeEpub(Dictionary<string, string> files)
        {
            string root = Path.Combine(Path.GetTempPath(), "alrinia-epub-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            string archive = root + ".epub";
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    using StreamWriter writer = new StreamWriter(zip.CreateEntry(file.Key).Open());
                    writer.Write(file.Value);
                }
            }
            ZipFile.ExtractToDirectory(archive, root);
            File.Delete(archive);
            return root;
        }

        private const string Container = "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>";

        [Fact]
        public async Task EpubPackageGivesChaptersInSpineOrderAndTheNcxContents()
        {
            string folder = MakeEpub(new Dictionary<string, string>
            {
                ["META-INF/container.xml"] = Container,
                ["OEBPS/content.opf"] = "<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\"><metadata/><manifest>"
                    + "<item id=\"c1\" href=\"text/one.xhtml\" media-type=\"application/xhtml+xml\"/>"
                    + "<item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/>"
                    + "<item id=\"c2\" href=\"text/two.xhtml\" media-type=\"application/xhtml+xml\"/>"
                    + "<item id=\"pic\" href=\"img/a.png\" media-type=\"image/png\"/></manifest>"
                    + "<spine toc=\"ncx\"><itemref idref=\"c2\"/><itemref idref=\"c1\"/><itemref idref=\"missing\"/></spine></package>",
                ["OEBPS/toc.ncx"] = "<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\"><navMap>"
                    + "<navPoint id=\"p1\"><navLabel><text>Part</text></navLabel><content src=\"text/two.xhtml\"/>"
                    + "<navPoint id=\"p2\"><navLabel><text>Scene</text></navLabel><content src=\"text/two.xhtml#s\"/></navPoint></navPoint>"
                    + "<navPoint id=\"p3\"><navLabel><text>End</text></navLabel><content src=\"text/one.xhtml\"/></navPoint></navMap></ncx>"
            });
            ManifestReader manifest = new ManifestReader();

            Assert.True(await manifest.TryLoadAsync(folder + "/META-INF/container.xml"));
            ItemCatalog catalog = new ItemCatalog();
            Assert.True(await catalog.LoadAsync(folder + "/" + manifest.GetFirstAttribute(), "1"));
            List<TocNode> toc = await TocNode.LoadAsync(folder + "/OEBPS/" + catalog.GetDefaultItem().Location());

            Assert.Equal("OEBPS/content.opf", manifest.GetFirstAttribute());
            Assert.Equal(new[] { "text/two.xhtml", "text/one.xhtml" }, catalog.GetItems().Select(item => item.Location()));
            Assert.Equal(new[] { "Part", "  Scene", "End" }, toc.Select(node => node.Indent + node.Title));
            Assert.Same(toc[2], toc[2].FindByLink(catalog.GetItems()[1].Location()));
            Assert.Null(toc[2].FindByLink(catalog.GetItems()[0].Location()));
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task Epub3PackageTakesItsNavigationDocumentAsContents()
        {
            string folder = MakeEpub(new Dictionary<string, string>
            {
                ["META-INF/container.xml"] = Container,
                ["OEBPS/content.opf"] = "<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\"><manifest>"
                    + "<item id=\"nav\" href=\"nav.xhtml\" media-type=\"application/xhtml+xml\" properties=\"nav\"/>"
                    + "<item id=\"c1\" href=\"one.xhtml\" media-type=\"application/xhtml+xml\"/></manifest>"
                    + "<spine><itemref idref=\"c1\"/></spine></package>",
                ["OEBPS/nav.xhtml"] = "<!DOCTYPE html><html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:epub=\"http://www.idpf.org/2007/ops\"><body>"
                    + "<nav epub:type=\"landmarks\"><ol><li><a href=\"one.xhtml\">Cover</a></li></ol></nav>"
                    + "<nav epub:type=\"toc\"><ol><li><a href=\"one.xhtml\">One</a><ol><li><a href=\"one.xhtml#b\">Half</a></li></ol></li></ol></nav></body></html>"
            });
            ManifestReader manifest = new ManifestReader();
            await manifest.TryLoadAsync(folder + "/META-INF/container.xml");
            ItemCatalog catalog = new ItemCatalog();
            await catalog.LoadAsync(folder + "/" + manifest.GetFirstAttribute(), "1");

            List<TocNode> toc = await TocNode.LoadAsync(folder + "/OEBPS/" + catalog.GetDefaultItem().Location());

            Assert.Equal("nav.xhtml", catalog.GetDefaultItem().Location());
            Assert.Equal(new[] { "One", "  Half" }, toc.Select(node => node.Indent + node.Title));
            Assert.Equal("one.xhtml#b", toc[1].Link);
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task ContainerWithoutAPackageFailsAsTheReaderExpects()
        {
            string folder = MakeEpub(new Dictionary<string, string>
            {
                ["META-INF/container.xml"] = "<container xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles/></container>"
            });

            await Assert.ThrowsAsync<NullReferenceException>(() => new ManifestReader().TryLoadAsync(folder + "/META-INF/container.xml"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EpubPagesReadCountOnlyPagesTurnedThroughOnce()
        {
            var tracker = new EpubPageCountTracker();
            tracker.StartSession(0, 10, 0.0);
            tracker.UpdateProgress(0.1);
            tracker.UpdateProgress(0.2);
            tracker.UpdateProgress(0.1);
            tracker.UpdateProgress(0.2);
            tracker.UpdateProgress(0.8);   // a jump: the pages skipped are not read
            tracker.UpdateProgress(0.9);
            tracker.ChangeToChapter(1, 4, 0.0);
            tracker.UpdateProgress(0.25);
            tracker.EndSession();

            Assert.Equal(3, tracker.GetPagesReadForChapter(0));
            Assert.Equal(1, tracker.GetPagesReadForChapter(1));
            Assert.Equal(4, tracker.TotalPagesReadInSession);
        }

        [Fact]
        public void EpubChapterReadAgainAddsNoPages()
        {
            var tracker = new EpubPageCountTracker();
            tracker.StartSession(0, 10, 0.0);
            tracker.UpdateProgress(0.1);
            tracker.UpdateProgress(0.2);
            tracker.ChangeToChapter(0, 10, 0.0);
            tracker.UpdateProgress(0.1);
            tracker.UpdateProgress(0.2);
            tracker.UpdateProgress(0.3);
            tracker.EndSession();

            Assert.Equal(3, tracker.TotalPagesReadInSession);
        }

        [Fact]
        public void PdfPagesReadCountForwardStepsOnceAndNotJumps()
        {
            var tracker = new PdfPageScrollTracker();
            tracker.SetInitialPage(3, 20, 2);
            tracker.Update(5, 20, 2);
            tracker.Update(3, 20, 2);
            tracker.Update(5, 20, 2);
            tracker.Update(15, 20, 2);
            tracker.Update(16, 20, 2);
            tracker.Update(21, 20, 2);

            Assert.Equal(3, tracker.ReadingPageCount);
            Assert.Equal(16, tracker.CurrentPage);
        }

        [Fact]
        public void ChapterStatsAreCountedOnlyWhenNeitherServerNorLocalStatsFitTheBook()
        {
            string three = valtara.Business.MyBook.Model.ChapterStatItem.ToJsonString(new double[] { 10, 20, 30 });

            Assert.True(ChapterStats.NeedsChapterStats(new valtara.Business.MyBook.Model.Book(), 3));
            Assert.False(ChapterStats.NeedsChapterStats(new valtara.Business.MyBook.Model.Book { IsSample = true }, 3));
            Assert.False(ChapterStats.NeedsChapterStats(new valtara.Business.MyBook.Model.Book { ChapterStat = three }, 3));
            Assert.False(ChapterStats.NeedsChapterStats(new valtara.Business.MyBook.Model.Book { LocalChapterStat = three }, 3));
            Assert.True(ChapterStats.NeedsChapterStats(new valtara.Business.MyBook.Model.Book { LocalChapterStat = three }, 4));
        }
    }
}
