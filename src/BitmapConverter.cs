/*
 * Converts GDI+ bitmaps into frozen WPF BitmapSource objects and rotates them, and throttles
 * forced garbage collections that callers request with each image's estimated pixel size. Also in
 * this file: helpers that split a reflected type into its pointer, by-ref and array modifiers and
 * rebuild it, and that map types to fixed integer codes. BookActions marks a book as finished
 * through the repository and refreshes sync. Further pieces are a status record, a 32-bit FNV-1a
 * string hash, and a service that wraps the profile-picture API call in a FluentResults result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Media.Imaging;
using App.Views;
using FluentResults;
using valtara.Business;
using valtara.Business.MyBook;
using valtara.Business.MyBook.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.Properties;
using Microsoft.Win32;
using Newtonsoft.Json;
using WPFCustomMessageBox;

internal sealed class BitmapConverter
{
    /// <summary>
    /// Set to 1 while a background collection loop is running, so each burst of calls starts at
    /// most one loop.
    /// </summary>
    private static int _gcPending;

    /// <summary>
    /// Estimated pixel bytes queued since the last forced collection, summed from TrackAllocation
    /// calls.
    /// </summary>
    private static long _gcQueuedBytes;

    [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    public static extern bool DeleteObject(IntPtr hObject); // 刪除對象

    /// <summary>
    /// Tick of the last forced collection. It starts one second in the past, so the first request
    /// is not held back by the one-second pause.
    /// </summary>
    private static int _gcSuspendUntilTick = Environment.TickCount - 1000;

    public static BitmapSource ToBitmapSource(Bitmap bitmap) // 圖片轉換為影像資訊來源
    {
        if (bitmap == null)
        {
            return null;
        }
        BitmapSource bitmapSource;
        System.Windows.Media.PixelFormat destinationPixelFormat;
        // Only these three GDI+ formats share a memory layout with a WPF format, so their locked
        // pixels can be handed over directly. Any other format goes through a BMP round trip.
        switch (bitmap.PixelFormat)
        {
            case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                destinationPixelFormat = System.Windows.Media.PixelFormats.Bgr24;
                break;
            case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                destinationPixelFormat = System.Windows.Media.PixelFormats.Bgra32;
                break;
            case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                destinationPixelFormat = System.Windows.Media.PixelFormats.Bgr32;
                break;
            default:
                return bmpToImageSourceViaBitmapFrame(bitmap);
        }

        var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
        try
        {
            // A negative stride means the rows are stored bottom-up, which BitmapSource.Create
            // cannot take, so this case also uses the BMP path.
            if (bitmapData.Stride < 0)
            {
                bitmapSource = bmpToImageSourceViaBitmapFrame(bitmap);
            }
            else
            {
                // GDI+ pads each row to 4 bytes. For example, a 101-pixel-wide 24bpp row takes 303
                // bytes and is padded to a 304-byte stride, so 50 rows need 15,200 bytes.
                var bufferSize = bitmapData.Stride * bitmap.Height;
                var bitmapSource1 = BitmapSource.Create(
                    bitmap.Width,
                    bitmap.Height,
                    bitmap.HorizontalResolution,
                    bitmap.VerticalResolution,
                    destinationPixelFormat,
                    null,
                    bitmapData.Scan0,
                    bufferSize,
                    bitmapData.Stride);
                // Freezing makes the result immutable and usable from threads other than the one
                // that created it.
                bitmapSource1.Freeze();
                bitmapSource = bitmapSource1;
            }
        }
        finally
        {
            // UnlockBits runs after the pixels have been read, on both paths, even if Create
            // throws.
            bitmap.UnlockBits(bitmapData);
        }

        return bitmapSource;
    }

    public static void TrackAllocation(BitmapSource freeImageGC)
    {
        // Rounds bits per pixel up to whole bytes. A 1000x1000 Bgra32 image costs 4,000,000 bytes,
        // so seven of them pass the 24 MiB threshold.
        var pixelCost = freeImageGC == null
            ? 0L
            : (long)freeImageGC.PixelWidth * freeImageGC.PixelHeight * ((freeImageGC.Format.BitsPerPixel + 7) / 8);
        Interlocked.Add(ref _gcQueuedBytes, pixelCost);

        // Only the caller that flips the flag from 0 to 1 starts the loop. Any other caller just
        // adds its bytes, which the running loop will pick up.
        if (Interlocked.Exchange(ref _gcPending, 1) == 1)
        {
            return;
        }

        _ = Task.Run(async () =>
        {
            try
            {
                do
                {
                    // Waits while under one second has passed since the last collection and fewer
                    // than 24 MiB are queued. The wait ends at once when either limit is reached.
                    while (Environment.TickCount - _gcSuspendUntilTick < 1000 &&
                           Volatile.Read(ref _gcQueuedBytes) < 24L * 1024 * 1024)
                    {
                        await Task.Delay(50);
                    }

                    // The counter is cleared before collecting, so bytes added during the
                    // collection keep the do-while loop going.
                    Interlocked.Exchange(ref _gcQueuedBytes, 0L);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    _gcSuspendUntilTick = Environment.TickCount;
                } while (Volatile.Read(ref _gcQueuedBytes) > 0L);
            }
            finally
            {
                Volatile.Write(ref _gcPending, 0);
            }

            // This recheck runs after the flag is cleared. It catches bytes added after the loop's
            // last check by a caller that still saw the flag set and returned. Passing null adds
            // nothing and only restarts the loop.
            if (Volatile.Read(ref _gcQueuedBytes) > 0L)
            {
                TrackAllocation(null);
            }
        });
    }

    private static BitmapSource bmpToImageSourceViaBitmapFrame(Bitmap bitmap)
    {
        BitmapSource result = null;
        using var memoryStream = new MemoryStream();
        using var outputArgumentException = new GnuNonClosingStreamWrapper(memoryStream);
        bitmap.Save(outputArgumentException, ImageFormat.Bmp);
        outputArgumentException.Position = 0;
        // OnLoad decodes the whole image now, so the frame stays usable after the streams are
        // disposed when the method returns.
        var bitmapFrame = BitmapFrame.Create(outputArgumentException, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        result = bitmapFrame;

        return result;
    }

    public static bool RotateRightAngle(Bitmap bitmap, int degrees) // 依角度旋轉圖片
    {
        RotateFlipType rotateFlipType;
        switch (degrees)
        {
            case 90:
                rotateFlipType = RotateFlipType.Rotate90FlipNone;
                break;
            case 180:
                rotateFlipType = RotateFlipType.Rotate180FlipNone;
                break;
            case 270:
                rotateFlipType = RotateFlipType.Rotate270FlipNone;
                break;
            default:
                return false;
        }

        // 90 and 270 degrees are only done for square bitmaps, because those turns would swap
        // width and height. A 200x100 bitmap at 90 returns false and is left as it was; at 180 it
        // is rotated in place.
        if (degrees != 180 && bitmap.Width != bitmap.Height)
        {
            return false;
        }

        bitmap.RotateFlip(rotateFlipType);
        return true;
    }

    public static Bitmap RotateBitmap(Bitmap bitmap, float angle) // 旋轉
    {
        // The canvas keeps the source size, so for angles other than multiples of 180 the corners
        // are clipped. Areas the source no longer covers stay transparent, because the default
        // format has an alpha channel. The caller owns the returned bitmap.
        var bitmap2 = new Bitmap(bitmap.Width, bitmap.Height);
        using (var graphics = System.Drawing.Graphics.FromImage(bitmap2))
        {
            graphics.TranslateTransform(bitmap.Width / 2f, bitmap.Height / 2f); // 將中心點移動到旋轉點 (重心)
            graphics.RotateTransform(angle);
            graphics.TranslateTransform(-(float)bitmap.Width / 2f, -(float)bitmap.Height / 2f); // 將中心點移回原來的位置 (重心)
            graphics.DrawImage(bitmap, new System.Drawing.Point(0, 0));
        }

        return bitmap2;
    }
}

internal static class TypeHelper
{
    /// <summary>
    /// In each PageOffset, OffsetX holds one of these modifier kinds and OffsetY holds the array
    /// rank.
    /// </summary>
    private const int PointerModifier = 0;

    private const int ByRefModifier = 1;

    private const int ArrayModifier = 2;

    public static readonly System.Type ObjectType = typeof(object);

    public static readonly System.Type ValueTypeType = typeof(ValueType);

    public static readonly System.Type EnumType = typeof(Enum);

    public static readonly System.Type NullableType = typeof(System.Nullable<>);

    public static readonly System.Type VoidType = typeof(void);

    public static readonly Assembly CurrentAssembly = typeof(TypeHelper).Assembly;

    public static bool IsNullableType(System.Type t) // 是否為可為 null 的型別
    {
        // Open Nullable<> itself is excluded. int? gives true; List<int> gives false.
        return t.IsGenericType && !t.IsGenericTypeDefinition && (t.GetGenericTypeDefinition() == NullableType);
    }

    public static System.Type GetInnermostElementType(System.Type t) // 取得最內層元素型別
    {
        // Strips every level of wrapping. int*[][] and int& both give int.
        while (t.HasElementType)
        {
            t = t.GetElementType();
        }

        return t;
    }

    public static System.Type GetElementTypeUnlessArray(System.Type t) // 取得非陣列型別的元素型別
    {
        // Strips a single pointer or by-ref level only. int& gives int, while int[] is returned
        // unchanged.
        if (t.HasElementType && !t.IsArray)
        {
            t = t.GetElementType();
        }

        return t;
    }

    public static Stack<PageOffset> GetTypeModifiers(System.Type t) // 取得型別修飾
    {
        var stack = new Stack<PageOffset>();
        var type = t;
        // Walks from the outermost modifier inward, so the innermost modifier ends up on top of
        // the stack. For int*[]&, the pushes are ByRef, Array(1), then Pointer.
        while (true)
        {
            if (type.IsArray)
            {
                stack.Push(new PageOffset
                {
                    OffsetX = ArrayModifier,
                    OffsetY = type.GetArrayRank()
                });
            }
            else
            {
                if (type.IsByRef)
                {
                    stack.Push(new PageOffset
                    {
                        OffsetX = ByRefModifier
                    });
                }
                else
                {
                    if (!type.IsPointer)
                    {
                        break;
                    }

                    stack.Push(new PageOffset
                    {
                        OffsetX = PointerModifier
                    });
                }
            }

            type = type.GetElementType();
        }

        return stack;
    }

    public static Stack<PageOffset> ParseTypeModifiers(string t) // 取得型別修飾 (字串)
    {
        var text = t;
        var stack = new Stack<PageOffset>();
        // Strips suffixes from the right end, which means outermost first, giving the same stack
        // order as GetTypeModifiers. A string with no suffix gives an empty stack.
        while (true)
        {
            if (text.EndsWith("&", StringComparison.Ordinal))
            {
                stack.Push(new PageOffset
                {
                    OffsetX = ByRefModifier
                });
                text = text.Substring(0, text.Length - 1);
            }
            else if (text.EndsWith("*", StringComparison.Ordinal))
            {
                stack.Push(new PageOffset
                {
                    OffsetX = PointerModifier
                });
                text = text.Substring(0, text.Length - 1);
            }
            else if (text.EndsWith("[]", StringComparison.Ordinal))
            {
                stack.Push(new PageOffset
                {
                    OffsetX = ArrayModifier,
                    OffsetY = 1
                });
                text = text.Substring(0, text.Length - 2);
            }
            else
            {
                if (!text.EndsWith("]", StringComparison.Ordinal))
                {
                    break;
                }

                // Handles a multi-dimensional suffix. For "int[,,]", the backward scan counts two
                // commas and stops at '[', so the rank is 3 and the remaining text is "int". Any
                // other character inside the brackets, as in "Foo[T]", throws.
                var num = 1;
                var num2 = -1;
                for (var i = text.Length - 2; i >= 0; i--)
                {
                    var c = text[i];
                    switch (c)
                    {
                        case ',':
                            num++;
                            break;
                        case '[':
                            num2 = i;
                            i = -1;
                            break;
                        default:
                            throw new InvalidOperationException("ExpectedNothingFoundSomethingElse");
                    }
                }

                if (num2 < 0)
                {
                    throw new InvalidOperationException("ExpectedArrayType");
                }

                text = text.Substring(0, num2);
                stack.Push(new PageOffset
                {
                    OffsetX = ArrayModifier,
                    OffsetY = num
                });
            }
        }

        return stack;
    }

    public static System.Type ApplyTypeModifiers(System.Type t, Stack<PageOffset> stack) // 套用型別修飾
    {
        var array = t;
        // Pops the innermost modifier first and wraps outward. For int*[]&, Pointer gives int*,
        // Array gives int*[], and ByRef gives int*[]&. Unknown kinds are skipped.
        while (stack.Count > 0)
        {
            var typePart = stack.Pop();
            switch (typePart.OffsetX)
            {
                case ArrayModifier:
                    // Rank 1 becomes a vector through the parameterless MakeArrayType; other ranks
                    // use MakeArrayType(rank).
                    array = typePart.OffsetY == 1 ? array.MakeArrayType() : array.MakeArrayType(typePart.OffsetY);
                    break;
                case ByRefModifier:
                    array = array.MakeByRefType();
                    break;
                case PointerModifier:
                    array = array.MakePointerType();
                    break;
            }
        }

        return array;
    }

    public static int GetTypeCode(System.Type t) // 取得型別代碼
    {
        // The exact-type table is checked first, so the listed types, string included, never reach
        // the category checks below.
        if (PrimitiveTypeCodes.TypeCodeMap.TryGetValue(t, out var result))
        {
            return result;
        }

        if (t.IsArray)
        {
            return 9;
        }

        if (t.IsValueType)
        {
            if (t.IsSubclassOf(EnumType))
            {
                return 19;
            }

            // Nullable<T> is a value type, so it is tested inside this branch. Other structs fall
            // through to 25, and reference types that are not in the table get 4.
            if (IsNullableType(t))
            {
                return 5;
            }

            return 25;
        }

        return 4;
    }

    private static class PrimitiveTypeCodes // 基本型別代碼
    {
        public static readonly Dictionary<System.Type, int> TypeCodeMap = new Dictionary<System.Type, int>
        {
            { typeof(object), 7 },
            { typeof(byte), 12 },
            { typeof(sbyte), 17 },
            { typeof(short), 26 },
            { typeof(int), 1 },
            { typeof(long), 13 },
            { typeof(ushort), 16 },
            { typeof(uint), 3 },
            { typeof(ulong), 14 },
            { typeof(nint), 0 },
            { typeof(nuint), 20 },
            { typeof(float), 22 },
            { typeof(double), 8 },
            { typeof(bool), 15 },
            { typeof(char), 6 },
            { typeof(string), 10 }
        };
    }
}

internal static class BookActions
{
    private static IBookRepository GetRepository()
    {
        return ServiceRegistry.GetAccountProvider();
    }

    private static IAsyncOperations GetOperations()
    {
        return ServiceRegistry.GetHostProvider();
    }

    /// <summary>
    /// Returns true only for a non-null book that is not a sample, not already finished, and whose
    /// option equals the current user's MarkAsFinishOption.
    /// </summary>
    public static bool CanMarkAsFinished(Book book, int finishOption) // 設定完成
    {
        if (book == null)
        {
            return false;
        }

        if (book.IsSample)
        {
            // 試閱 不能設定完成
            return false;
        }

        if (book.IsFinished == 1)
        {
            // 已設定完成
            return false;
        }

        return GetOperations().GetCurrentUser().MarkAsFinishOption == finishOption;
    }

    /// <summary>
    /// When offline, shows the info dialog and returns false without touching the book. Finishing
    /// is done by a DeleteBooksAsync call with the book's ID. IsFinished is set to 1 and the sync
    /// callback is invoked, if the repository returns one, only when that call succeeds. Exceptions
    /// from the call reach the caller.
    /// </summary>
    public static async Task<bool> TryFinishBookAsync(Window owner, Book book) // 設定完成
    {
        if (book == null)
        {
            return false;
        }

        if (!ConnectionChecker.IsConnected())
        {
            ShowInfoDialog(owner);
            return false;
        }

        var result = await GetRepository().DeleteBooksAsync(new List<string> { book.BookID });
        if (result.IsSuccess)
        {
            book.IsFinished = 1;
            GetRepository().GetSyncOptions()?.Invoke();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same steps as TryFinishBookAsync, but no dialog is shown when offline.
    /// </summary>
    public static async Task<bool> TryFinishBookSilentlyAsync(Book book) // 設定完成
    {
        if (book == null)
        {
            return false;
        }

        if (!ConnectionChecker.IsConnected())
        {
            return false;
        }

        var result = await GetRepository().DeleteBooksAsync(new List<string> { book.BookID });
        if (result.IsSuccess)
        {
            book.IsFinished = 1;
            GetRepository().GetSyncOptions()?.Invoke();
            return true;
        }

        return false;
    }

    public static void ShowInfoDialog(Window owner) // 顯示訊息對話框
    {
        // The title and text come from translation keys. The dialog is modal, 280 wide, and tied
        // to the owner only when one is given.
        var classmessageBox = new MessageDialog(StringExtensions.Translate("privacyStatement_179_title"), StringExtensions.Translate("privacyStatement_179_information"));
        classmessageBox.SetWidth(280);
        if (owner != null)
        {
            classmessageBox.Owner = owner;
        }
        classmessageBox.ShowDialog();
    }
}

public sealed class StatusInfo
{
    public int Code = -1;

    public string Title = string.Empty;

    public string Message = string.Empty;

    public string Detail = string.Empty;

    public string Extra = string.Empty;

    /// <summary>
    /// This is the only constructor and it sets every field, so the initial values above are always
    /// overwritten, and null arguments are stored as given.
    /// </summary>
    public StatusInfo(int code, string title, string message, string detail, string extra)
    {
        Code = code;
        Title = title;
        Message = message;
        Detail = detail;
        Extra = extra;
    }
}

internal sealed class Fnv1aHasher // 用於計算字串的哈希值
{
    /// <summary>
    /// 32-bit FNV-1a over UTF-16 chars, with each char XORed in as a 16-bit value. Null gives 0,
    /// and an empty string gives the offset basis 2166136261. "a" gives 0xE40C292C. The multiply
    /// wraps modulo 2^32 in the default unchecked context.
    /// </summary>
    internal static uint ComputeFnv1aHash(string str) // 計算字串的哈希值
    {
        uint num = default;
        if (str != null)
        {
            num = 2166136261u;
            for (var i = 0; i < str.Length; i++)
            {
                num = (str[i] ^ num) * 16777619u;
            }
        }

        return num;
    }
}

internal sealed class UserProfilePictureService // 用戶頭像服務
{
    /// <summary>
    /// The API client is fetched once, when the service is created.
    /// </summary>
    private readonly IUserService _userApi = ServiceLocator.GetUserApi();

    public async Task<Result<object>> UpdateProfilePictureAsync(UserEditProfilePictureRequest req) // 編輯個人資料圖片
    {
        try
        {
            // A response whose status is not successful becomes a Failure carrying the server's
            // code and message. Malformed JSON becomes an UnexpectedResponseFailure tagged with
            // this class's name. Other exceptions reach the caller.
            var serverResponse = await _userApi.EditProfilePicture(req);
            if (serverResponse.Status.success)
            {
                return Result.Ok<object>(serverResponse.Data);
            }

            return Result.Fail(new Failure(serverResponse.Status.code, serverResponse.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}

