#pragma warning disable CA1416
using App.Views;
using FluentResults;
using valtara.Business;
using valtara.Business.MyBook.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Response;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

internal static class Bootstrap
{
	/// <summary>
	///     Uygulama için giriş noktası.
	/// </summary>
	[STAThread]
	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	private static void Main()
	{
		MainApplication.Main();
	}
}
public sealed class TextRecord
{
    private string title;

    private string description;

    private List<string> tags = new List<string>();

    public TextRecord()
    {
    }

    public string GetTitle()
    {
        return this.title;
    }

    public void SetTitle(string value)
    {
        this.title = value;
    }

    public string GetDescription()
    {
        return this.description;
    }

    public void SetDescription(string value)
    {
        this.description = value;
    }

    public List<string> GetTags()
    {
        return this.tags;
    }

    public void SetTags(List<string> value)
    {
        this.tags = value;
    }
}

internal static class PartialTrustDetector
{
    private readonly static bool partialTrustAllowed;

    static PartialTrustDetector()
    {
        PartialTrustDetector.partialTrustAllowed = PartialTrustDetector.DetectPartialTrust();
    }

    private static bool DetectPartialTrust()
    {
        bool result;
        try
        {
            if (Environment.Version.Major < 4)
            {
                result = false;
            }
            else
            {
                Assembly ownAssembly = typeof(HandlerHost).Assembly;
                bool allowsPartialTrust = false;
                Assembly securityAssembly = typeof(SecurityCriticalAttribute).Assembly;
                object[] customAttributes = ownAssembly.GetCustomAttributes(false);
                for (int i = 0; i < customAttributes.Length; i++)
                {
                    object attribute = customAttributes[i];
                    if (attribute is AllowPartiallyTrustedCallersAttribute)
                    {
                        allowsPartialTrust = true;
                    }
                    else
                    {
                        Type type = attribute.GetType();
                        if (type.Assembly == securityAssembly && CallerCheck.anw(1061126948).Equals(type.FullName, StringComparison.Ordinal) && (byte)type.GetProperty(CallerCheck.anw(1061127031)).GetValue(attribute, null) != 2)
                        {
                            result = false;
                            return result;
                        }
                    }
                }
                result = allowsPartialTrust;
            }
        }
        catch
        {
            result = false;
        }
        return result;
    }

    public static bool IsPartialTrustAllowed()
    {
        return PartialTrustDetector.partialTrustAllowed;
    }
}

internal sealed class UserVerificationService
{
    private readonly IUserService userService = ServiceLocator.GetUserApi();

    public UserVerificationService()
    {
    }

    public async Task<Result<UserVerify2FAPasscodeResponse>> VerifyTwoFactorPasscodeAsync(UserVerify2FAPasscodeRequest request)
    {
        try
        {
            ServerResponse<UserVerify2FAPasscodeResponse> response = await this.userService.Verify2FAPasscode(request);
            if (response.Status.success)
            {
                return Result.Ok<UserVerify2FAPasscodeResponse>(response.Data);
            }
            return Result.Fail(new Failure(response.Status.code, response.Status.message, response.Status.description));
        }
        catch (JsonException)
        {
            return Result.Fail(new UnexpectedResponseFailure(this.GetType().Name));
        }
    }
}

internal sealed class FitModeConverter
{
    public FitModeConverter()
    {
    }

    public static FitMode ParseFitMode(string value)
    {
        if (value == StringExtensions.Translate(FitMode.fit_auto.ToString()))
        {
            return FitMode.fit_auto;
        }
        if (value != StringExtensions.Translate(FitMode.fit_height.ToString()))
        {
            return FitMode.fit_width;
        }
        return FitMode.fit_height;
    }

    public static int ToFitModeIndex(FitMode value)
    {
        if (value == FitMode.fit_auto)
        {
            return 1;
        }
        if (value != FitMode.fit_height)
        {
            return 3;
        }
        return 2;
    }

    public static FitMode FromFitModeIndex(int value)
    {
        if (value == 1)
        {
            return FitMode.fit_auto;
        }
        if (value != 2)
        {
            return FitMode.fit_width;
        }
        return FitMode.fit_height;
    }
}

internal sealed partial class PasswordKeyDeriver : DeriveBytes
{
    private byte[] password;

    private byte[] salt;

    private int iterations;

    private readonly byte[] blockBuffer;

    private readonly HashProvider hashProvider = new HashProvider();

    public PasswordKeyDeriver(byte[] password, byte[] salt, int iterations)
    {
        if (password == null)
        {
            throw new ArgumentNullException(CallerCheck.anw(1061128962));
        }
        if (salt == null)
        {
            throw new ArgumentNullException(CallerCheck.anw(1061129015));
        }
        if (iterations < 1)
        {
            throw new ArgumentException(CallerCheck.anw(1061129020));
        }
        this.password = (byte[])password.Clone();
        this.salt = (byte[])salt.Clone();
        this.iterations = iterations;
        this.blockBuffer = new byte[this.hashProvider.GetMacSize()];
    }

    public override byte[] GetBytes(int cb)
    {
        byte[] output;
        int blockSize = this.hashProvider.GetMacSize();
        int blockCount = (cb + blockSize - 1) / blockSize;
        byte[] blockIndex = new byte[4];
        output = new byte[blockCount * blockSize];
        int offset = 0;
        this.hashProvider.SetKey(this.password);
        for (int block = 1; block <= blockCount; block++)
        {
            int position = 3;
            while (++blockIndex[position] == 0)
            {
                position--;
            }
            this.ComputeBlock(this.salt, this.iterations, blockIndex, output, offset);
            offset += blockSize;
        }
        if (cb < output.Length)
        {
            byte[] trimmed = new byte[cb];
            Buffer.BlockCopy(output, 0, trimmed, 0, cb);
            output = trimmed;
        }
        return output;
    }

    public override void Reset()
    {
        throw new NotSupportedException();
    }
}

internal sealed class Sha1Hasher
{
	private byte[] wordBuffer;

	private int wordOffset;

	private long byteCount;

	private uint h1;

	private uint h2;

	private uint h3;

	private uint h4;

	private uint h5;

	private uint[] words = new uint[80];

	private int wordIndex;

	public Sha1Hasher()
	{
		wordBuffer = new byte[4];
		this.Reset();
	}

	public Sha1Hasher(Sha1Hasher other)
	{
		CopyFrom(other);
	}

	public void HashByte(byte input)
	{
		wordBuffer[wordOffset++] = input;
		if (wordOffset == wordBuffer.Length)
		{
			this.ProcessBlock(wordBuffer, 0);
			wordOffset = 0;
		}
		byteCount++;
	}

	public void HashBytes(byte[] input, int offset, int length)
	{
		length = System.Math.Max(0, length);
		int processed = 0;
		if (wordOffset != 0)
		{
			while (processed < length)
			{
				wordBuffer[wordOffset++] = input[offset + processed++];
				if (wordOffset == 4)
				{
					this.ProcessBlock(wordBuffer, 0);
					wordOffset = 0;
					break;
				}
			}
		}
		for (int limit = ((length - processed) & -4) + processed; processed < limit; processed += 4)
		{
			this.ProcessBlock(input, offset + processed);
		}
		while (processed < length)
		{
			wordBuffer[wordOffset++] = input[offset + processed++];
		}
		byteCount += length;
	}

	public void Finish()
	{
		long bitLength = byteCount << 3;
		this.HashByte(128);
		while (wordOffset != 0)
		{
			this.HashByte(0);
		}
		this.AppendLength(bitLength);
		this.ProcessWords();
	}

	public int GetBlockSize()
	{
		return 64;
	}

	private void CopyFrom(Sha1Hasher other)
	{
		wordBuffer = new byte[other.wordBuffer.Length];
		Buffer.BlockCopy(other.wordBuffer, 0, wordBuffer, 0, other.wordBuffer.Length);
		wordOffset = other.wordOffset;
		byteCount = other.byteCount;
		h1 = other.h1;
		h2 = other.h2;
		h3 = other.h3;
		h4 = other.h4;
		h5 = other.h5;
		System.Array.Copy(other.words, 0, words, 0, other.words.Length);
		wordIndex = other.wordIndex;
	}

	public int GetDigestSize()
	{
		return 20;
	}

	public void ProcessBlock(byte[] input, int offset)
	{
		words[wordIndex] = ReadBigEndian(input, offset);
		if (++wordIndex == 16)
		{
			this.ProcessWords();
		}
	}

	public void AppendLength(long bitLength)
	{
		if (wordIndex > 14)
		{
			this.ProcessWords();
		}
		words[14] = (uint)(bitLength >> 32);
		words[15] = (uint)bitLength;
	}

	public int WriteDigest(byte[] output, int offset)
	{
		this.Finish();
		Sha1Hasher.WriteBigEndian(h1, output, offset);
		Sha1Hasher.WriteBigEndian(h2, output, offset + 4);
		Sha1Hasher.WriteBigEndian(h3, output, offset + 8);
		Sha1Hasher.WriteBigEndian(h4, output, offset + 12);
		Sha1Hasher.WriteBigEndian(h5, output, offset + 16);
		this.Reset();
		return 20;
	}

	public void Reset()
	{
		byteCount = 0L;
		wordOffset = 0;
		System.Array.Clear(wordBuffer, 0, wordBuffer.Length);
		h1 = 1732584193u;
		h2 = 4023233417u;
		h3 = 2562383102u;
		h4 = 271733878u;
		h5 = 3285377520u;
		wordIndex = 0;
		System.Array.Clear(words, 0, words.Length);
	}

	private static uint Choose(uint x, uint y, uint z)
	{
		return (x & y) | (~x & z);
	}

	private static uint Parity(uint x, uint y, uint z)
	{
		return x ^ y ^ z;
	}

	private static uint Majority(uint x, uint y, uint z)
	{
		return (x & y) | (x & z) | (y & z);
	}

	private void ProcessWords()
	{
		uint a;
		uint b;
		uint c;
		uint d;
		uint e;
		for (int i = 16; i < 80; i++)
		{
			uint mixed = words[i - 3] ^ words[i - 8] ^ words[i - 14] ^ words[i - 16];
			words[i] = (mixed << 1) | (mixed >> 31);
		}
		a = h1;
		b = h2;
		c = h3;
		d = h4;
		e = h5;
		int position = 0;
		for (int round = 0; round < 4; round++)
		{
			e += ((a << 5) | (a >> 27)) + Sha1Hasher.Choose(b, c, d) + words[position++] + 1518500249;
			b = (b << 30) | (b >> 2);
			d += ((e << 5) | (e >> 27)) + Sha1Hasher.Choose(a, b, c) + words[position++] + 1518500249;
			a = (a << 30) | (a >> 2);
			c += ((d << 5) | (d >> 27)) + Sha1Hasher.Choose(e, a, b) + words[position++] + 1518500249;
			e = (e << 30) | (e >> 2);
			b += ((c << 5) | (c >> 27)) + Sha1Hasher.Choose(d, e, a) + words[position++] + 1518500249;
			d = (d << 30) | (d >> 2);
			a += ((b << 5) | (b >> 27)) + Sha1Hasher.Choose(c, d, e) + words[position++] + 1518500249;
			c = (c << 30) | (c >> 2);
		}
		for (int round = 0; round < 4; round++)
		{
			e += ((a << 5) | (a >> 27)) + Sha1Hasher.Parity(b, c, d) + words[position++] + 1859775393;
			b = (b << 30) | (b >> 2);
			d += ((e << 5) | (e >> 27)) + Sha1Hasher.Parity(a, b, c) + words[position++] + 1859775393;
			a = (a << 30) | (a >> 2);
			c += ((d << 5) | (d >> 27)) + Sha1Hasher.Parity(e, a, b) + words[position++] + 1859775393;
			e = (e << 30) | (e >> 2);
			b += ((c << 5) | (c >> 27)) + Sha1Hasher.Parity(d, e, a) + words[position++] + 1859775393;
			d = (d << 30) | (d >> 2);
			a += ((b << 5) | (b >> 27)) + Sha1Hasher.Parity(c, d, e) + words[position++] + 1859775393;
			c = (c << 30) | (c >> 2);
		}
		for (int round = 0; round < 4; round++)
		{
			e += ((a << 5) | (a >> 27)) + Sha1Hasher.Majority(b, c, d) + words[position++] + 2400959708;
			b = (b << 30) | (b >> 2);
			d += ((e << 5) | (e >> 27)) + Sha1Hasher.Majority(a, b, c) + words[position++] + 2400959708;
			a = (a << 30) | (a >> 2);
			c += ((d << 5) | (d >> 27)) + Sha1Hasher.Majority(e, a, b) + words[position++] + 2400959708;
			e = (e << 30) | (e >> 2);
			b += ((c << 5) | (c >> 27)) + Sha1Hasher.Majority(d, e, a) + words[position++] + 2400959708;
			d = (d << 30) | (d >> 2);
			a += ((b << 5) | (b >> 27)) + Sha1Hasher.Majority(c, d, e) + words[position++] + 2400959708;
			c = (c << 30) | (c >> 2);
		}
		for (int round = 0; round < 4; round++)
		{
			e += ((a << 5) | (a >> 27)) + Sha1Hasher.Parity(b, c, d) + words[position++] + 3395469782;
			b = (b << 30) | (b >> 2);
			d += ((e << 5) | (e >> 27)) + Sha1Hasher.Parity(a, b, c) + words[position++] + 3395469782;
			a = (a << 30) | (a >> 2);
			c += ((d << 5) | (d >> 27)) + Sha1Hasher.Parity(e, a, b) + words[position++] + 3395469782;
			e = (e << 30) | (e >> 2);
			b += ((c << 5) | (c >> 27)) + Sha1Hasher.Parity(d, e, a) + words[position++] + 3395469782;
			d = (d << 30) | (d >> 2);
			a += ((b << 5) | (b >> 27)) + Sha1Hasher.Parity(c, d, e) + words[position++] + 3395469782;
			c = (c << 30) | (c >> 2);
		}
		h1 += a;
		h2 += b;
		h3 += c;
		h4 += d;
		h5 += e;
		wordIndex = 0;
		System.Array.Clear(words, 0, 16);
	}

	private static void WriteBigEndian(uint value, byte[] output, int offset)
	{
		output[offset] = (byte)(value >> 24);
		output[offset + 1] = (byte)(value >> 16);
		output[offset + 2] = (byte)(value >> 8);
		output[offset + 3] = (byte)value;
	}

    private static uint ReadBigEndian(byte[] bytes, int pos)
    {
        return (uint)bytes[pos] << 24 | (uint)bytes[pos + 1] << 16 | (uint)bytes[pos + 2] << 8 | (uint)bytes[pos + 3];
    }

    public Sha1Hasher Clone()
    {
        return new Sha1Hasher(this);
    }

    public void RestoreFrom(Sha1Hasher other)
    {
        this.CopyFrom(other);
    }
}

internal sealed class RequestService
{
    private readonly IMyBookService myBookService = ServiceLocator.GetConfigApi();

    public RequestService()
    {
    }

    public async Task<Result> SendRequestAsync(string endpoint, string[] parameters)
    {
        try
        {
            ServerResponse<object> serverResponse = await this.myBookService.RemoveBooks(endpoint, parameters);
            if (serverResponse.Status.success)
            {
                return Result.Ok();
            }
            return Result.Fail(new Failure(serverResponse.Status.code, serverResponse.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new UnexpectedResponseFailure(this.GetType().Name));
        }
    }
}

internal sealed class StatusMessageBuilder
{
    private string statusText;

    private int errorCode;

    private ConfigurationData detail;

    public StatusMessageBuilder()
    {
    }

    public string BuildMessage()
    {
        if (this.GetStatusText() == CallerCheck.anw(1061108071))
        {
            return CallerCheck.anw(1061118975) + this.GetErrorCode().ToString();
        }
        if (this.GetDetail().Title == CallerCheck.anw(1061117817))
        {
            return CallerCheck.anw(1061118947) + this.GetDetail().Message;
        }
        if (this.GetDetail().Title == CallerCheck.anw(1061117811))
        {
            return CallerCheck.anw(1061118736) + this.GetDetail().Message;
        }
        if (!(this.GetDetail().Title == CallerCheck.anw(1061117807)))
        {
            return string.Empty;
        }
        return CallerCheck.anw(1061118733) + this.GetDetail().Message;
    }

    public string GetStatusText()
    {
        return this.statusText;
    }

    public void SetStatusText(string value)
    {
        this.statusText = value;
    }

    public int GetErrorCode()
    {
        return this.errorCode;
    }

    public void SetErrorCode(int value)
    {
        this.errorCode = value;
    }

    public ConfigurationData GetDetail()
    {
        return this.detail;
    }

    public void SetDetail(ConfigurationData value)
    {
        this.detail = value;
    }
}

internal sealed class Packet : PacketBase
{
    private int sequenceId;

    private byte[] payload;

    private long timestamp;

    private int retryCount;

    public Packet()
    {
    }

    public int GetSequenceId()
    {
        return this.sequenceId;
    }

    public void SetSequenceId(int value)
    {
        this.sequenceId = value;
    }

    public byte[] GetPayload()
    {
        return this.payload;
    }

    public void SetPayload(byte[] value)
    {
        this.payload = value;
    }

    public long GetTimestamp()
    {
        return this.timestamp;
    }

    public void SetTimestamp(long value)
    {
        this.timestamp = value;
    }

    public int GetRetryCount()
    {
        return this.retryCount;
    }

    public void SetRetryCount(int value)
    {
        this.retryCount = value;
    }
}

internal sealed class UserCreationService
{
    private readonly IUserService userService = ServiceLocator.GetUserApi();

    public UserCreationService()
    {
    }

    public async Task<Result<object>> CreateUserWithVerifyAsync(CreateUserWithVerifyRequest request)
    {
        try
        {
            ServerResponse<object> serverResponse = await this.userService.CreateUserWithVerify(request);
            if (serverResponse.Status.success)
            {
                return Result.Ok<object>(serverResponse.Data);
            }
            return Result.Fail(new Failure(serverResponse.Status.code, serverResponse.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new UnexpectedResponseFailure(this.GetType().Name));
        }
    }
}

internal sealed class ArrayValue2 : ValueNode
{
    private Array values;

    private int[] indices;

    public ArrayValue2() : base(11)
    {
    }

    public Array GetValues()
    {
        return this.values;
    }

    public void SetValues(Array value)
    {
        this.values = value;
    }

    public int[] GetIndices()
    {
        return this.indices;
    }

    public void SetIndices(int[] value)
    {
        this.indices = value;
    }

    public override object GetValue2()
    {
        return this.GetValues().GetValue(this.GetIndices());
    }

    public override void SetValue2(object value)
    {
        this.GetValues().SetValue(value, this.GetIndices());
    }

    public override ValueBase Clone()
    {
        ArrayValue2 copy = new ArrayValue2();
        copy.SetValues(this.GetValues());
        copy.SetIndices(this.GetIndices());
        copy.ValueType(this.ValueType());
        copy.SetFlags(this.GetFlags());
        return copy;
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        this.SetFlags(source.GetFlags());
        if (source.GetKind() != 11)
        {
            throw new System.ArgumentOutOfRangeException();
        }
        ArrayValue2 other = (ArrayValue2)source;
        this.SetValues(other.GetValues());
        this.SetIndices(other.GetIndices());
        this.ValueType(other.ValueType());
        return this;
    }

    public override bool IsEqualTo(ValueNode node)
    {
        ArrayValue2 other = (ArrayValue2)node;
        return this.GetValues() == other.GetValues() && ArrayComparer.ContentEquals(this.GetIndices(), other.GetIndices());
    }
}

public sealed class ScriptRunner
{
    public ScriptRunner()
    {
    }

    public string RunScript(string first, string second)
    {
        object[] arguments = new object[3];
        arguments[0] = this;
        arguments[1] = first;
        arguments[2] = second;
        return (string)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", arguments);
    }

    private int ParseHex(string value)
    {
        return System.Convert.ToInt32(value, 16);
    }

    private int ParseBinary(string value)
    {
        return System.Convert.ToInt32(value, 2);
    }

    public string RunScriptWithData(string first, string second, int number, byte[] data)
    {
        object[] arguments = new object[5];
        arguments[0] = this;
        arguments[1] = first;
        arguments[2] = second;
        arguments[3] = number;
        arguments[4] = data;
        return (string)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", arguments);
    }

    private string Unescape(string value)
    {
        return Uri.UnescapeDataString(value);
    }

    private string ComputeMd5(string value)
    {
        string hash;
        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
            hash = System.BitConverter.ToString(md5.ComputeHash(bytes)).Replace(CallerCheck.anw(1061093814), string.Empty).ToLowerInvariant();
        }
        return hash;
    }

    public static string RunBookScript(Book book)
    {
        object[] arguments = new object[1];
        arguments[0] = book;
        return (string)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", arguments);
    }

    public static string RunBookScriptFlagged(Book book, bool flag)
    {
        object[] arguments = new object[2];
        arguments[0] = book;
        arguments[1] = flag;
        return (string)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", arguments);
    }

    public static string RunBytesScript(byte[] first, byte[] second, int number, byte[] data)
    {
        object[] arguments = new object[4];
        arguments[0] = first;
        arguments[1] = second;
        arguments[2] = number;
        arguments[3] = data;
        return (string)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", arguments);
    }
}
