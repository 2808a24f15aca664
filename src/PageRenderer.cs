using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using App.Views;

/// <summary>
/// The program's wrapper of the PDF engine (PDFium). A document is opened from a stream that
/// StreamRegistry holds; the stream's number is handed to the engine, which reads its blocks back
/// through GetBlock.
/// </summary>
internal sealed class PageRenderer
{
    private const string Library = "pdfium";

    [StructLayout(LayoutKind.Sequential)]
    private struct FileAccess
    {
        public CULong FileLen;
        public IntPtr GetBlock;
        public IntPtr Param;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetBlockHandler(IntPtr param, CULong position, IntPtr buffer, CULong size);

    [DllImport(Library)]
    private static extern void FPDF_InitLibrary();

    [DllImport(Library)]
    private static extern void FPDF_DestroyLibrary();

    [DllImport(Library)]
    private static extern IntPtr FPDF_LoadCustomDocument(IntPtr fileAccess, [MarshalAs(UnmanagedType.LPStr)] string password);

    [DllImport(Library)]
    private static extern void FPDF_CloseDocument(IntPtr document);

    [DllImport(Library)]
    private static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);

    [DllImport(Library)]
    private static extern void FPDF_ClosePage(IntPtr page);

    [DllImport(Library)]
    private static extern int FPDF_GetPageSizeByIndex(IntPtr document, int pageIndex, out double width, out double height);

    [DllImport(Library)]
    private static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr firstScan, int stride);

    [DllImport(Library)]
    private static extern void FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);

    [DllImport(Library)]
    private static extern void FPDFBitmap_Destroy(IntPtr bitmap);

    [DllImport(Library)]
    private static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

    private const int FormatBgr = 2;

    private const int RenderAnnotations = 0x01;

    private static readonly object engineLock = new object();

    private static readonly GetBlockHandler getBlock = ReadBlock;

    private static bool initialized;

    private readonly Dictionary<IntPtr, IntPtr> fileAccesses = new Dictionary<IntPtr, IntPtr>();

    /// <summary>
    /// The password of a book's page packs, from the book key. The key itself is used.
    /// </summary>
    public static string GetPackPassword(string key)
    {
        return key;
    }

    public static string ResolvePath(string path)
    {
        return Path.GetFullPath(path);
    }

    /// <summary>
    /// Opens the stream registered under streamId as a document; the naming strings (revision,
    /// pack, book parts) are not needed by the engine. Returns IntPtr.Zero when it can't be opened.
    /// </summary>
    public IntPtr OpenDocument(IntPtr streamId, string revision, string pack, string first, string second, long length)
    {
        lock (engineLock)
        {
            if (!initialized)
            {
                FPDF_InitLibrary();
                initialized = true;
            }
            IntPtr access = Marshal.AllocHGlobal(Marshal.SizeOf<FileAccess>());
            Marshal.StructureToPtr(new FileAccess
            {
                FileLen = new CULong((nuint)length),
                GetBlock = Marshal.GetFunctionPointerForDelegate(getBlock),
                Param = streamId
            }, access, false);
            IntPtr document = FPDF_LoadCustomDocument(access, null);
            if (document == IntPtr.Zero)
            {
                Marshal.FreeHGlobal(access);
                return IntPtr.Zero;
            }
            fileAccesses[document] = access;
            return document;
        }
    }

    private static int ReadBlock(IntPtr param, CULong position, IntPtr buffer, CULong size)
    {
        MemoryStream stream = StreamRegistry.Find((int)param);
        if (stream == null)
        {
            return 0;
        }
        lock (stream)
        {
            byte[] block = new byte[(int)size.Value];
            stream.Position = (long)position.Value;
            if (stream.Read(block, 0, block.Length) != block.Length)
            {
                return 0;
            }
            Marshal.Copy(block, 0, buffer, block.Length);
            return 1;
        }
    }

    /// <summary>
    /// The size in points of a page; 0 x 0 when there is no document or no such page.
    /// </summary>
    public Point2D GetPageSize(IntPtr document, int pageIndex)
    {
        lock (engineLock)
        {
            if (document == IntPtr.Zero || FPDF_GetPageSizeByIndex(document, pageIndex, out double width, out double height) == 0)
            {
                return new Point2D(0.0, 0.0);
            }
            return new Point2D(width, height);
        }
    }

    public IntPtr LoadPage(IntPtr document, int pageIndex)
    {
        lock (engineLock)
        {
            return document == IntPtr.Zero ? IntPtr.Zero : FPDF_LoadPage(document, pageIndex);
        }
    }

    /// <summary>
    /// Renders a page into a 24-bit BGR buffer of width x height at the given stride, on white.
    /// </summary>
    public void RenderPage(IntPtr buffer, IntPtr page, int width, int height, int startX, int startY, int sizeX, int sizeY, int stride, bool annotations)
    {
        if (page == IntPtr.Zero)
        {
            return;
        }
        lock (engineLock)
        {
            IntPtr bitmap = FPDFBitmap_CreateEx(width, height, FormatBgr, buffer, stride);
            FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
            FPDF_RenderPageBitmap(bitmap, page, startX, startY, sizeX, sizeY, 0, annotations ? RenderAnnotations : 0);
            FPDFBitmap_Destroy(bitmap);
        }
    }

    public void ClosePage(IntPtr page)
    {
        if (page != IntPtr.Zero)
        {
            lock (engineLock)
            {
                FPDF_ClosePage(page);
            }
        }
    }

    public void CloseDocument(IntPtr document)
    {
        lock (engineLock)
        {
            if (document == IntPtr.Zero)
            {
                return;
            }
            FPDF_CloseDocument(document);
            if (fileAccesses.Remove(document, out IntPtr access))
            {
                Marshal.FreeHGlobal(access);
            }
        }
    }

    /// <summary>
    /// Closes what is left open and releases the engine; the next open starts it again.
    /// </summary>
    public void ReleaseEngine()
    {
        lock (engineLock)
        {
            foreach (IntPtr document in new List<IntPtr>(fileAccesses.Keys))
            {
                CloseDocument(document);
            }
            if (initialized)
            {
                FPDF_DestroyLibrary();
                initialized = false;
            }
        }
    }

    /// <summary>
    /// Tints a rendered 24-bit page for the reading theme: sepia tones it warm, night and dark
    /// invert it (dark a little dimmer); normal leaves it as it is.
    /// </summary>
    public void ApplyTheme(Bitmap bitmap, ReadingTheme theme)
    {
        if (theme == ReadingTheme.normal)
        {
            return;
        }
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        try
        {
            byte[] pixels = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            for (int y = 0; y < data.Height; y++)
            {
                for (int i = y * data.Stride; i < y * data.Stride + data.Width * 3; i += 3)
                {
                    int b = pixels[i], g = pixels[i + 1], r = pixels[i + 2];
                    if (theme == ReadingTheme.sepia)
                    {
                        pixels[i] = (byte)(b * 0xD8 / 255);
                        pixels[i + 1] = (byte)(g * 0xEC / 255);
                        pixels[i + 2] = (byte)(r * 0xF8 / 255);
                    }
                    else
                    {
                        int scale = theme == ReadingTheme.dark ? 200 : 255;
                        pixels[i] = (byte)((255 - b) * scale / 255);
                        pixels[i + 1] = (byte)((255 - g) * scale / 255);
                        pixels[i + 2] = (byte)((255 - r) * scale / 255);
                    }
                }
            }
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }
}
