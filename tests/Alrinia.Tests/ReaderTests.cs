using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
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

            IntPtr document = renderer.fea((IntPtr)number, "1", "0", "", "", StreamRegistry.Find(number).Length);

            Assert.NotEqual(IntPtr.Zero, document);
            Point2D first = renderer.lqk(document, 0);
            Point2D second = renderer.lqk(document, 1);
            Assert.Equal((200.0, 300.0), (first.eof, first.Y));
            Assert.Equal((400.0, 100.0), (second.eof, second.Y));
            Assert.Equal((0.0, 0.0), (renderer.lqk(document, 2).eof, renderer.lqk(document, 2).Y));
            IntPtr page = renderer.lqm(document, 1);
            Assert.NotEqual(IntPtr.Zero, page);
            renderer.lqe(page);
            renderer.lqo(document);
            StreamRegistry.Unregister(number);
        }

        [Fact]
        public void PdfPackThatIsNoPdfDoesNotOpen()
        {
            int number = HoldInRegistry(Encoding.ASCII.GetBytes("not a pdf at all"));
            var renderer = new PageRenderer();

            IntPtr document = renderer.fea((IntPtr)number, "1", "0", "", "", StreamRegistry.Find(number).Length);

            Assert.Equal(IntPtr.Zero, document);
            Assert.Equal(0.0, renderer.lqk(document, 0).eof);
            StreamRegistry.Unregister(number);
        }
    }
}
