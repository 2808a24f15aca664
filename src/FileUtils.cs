using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

internal sealed class FileUtils
{
	public FileUtils()
	{
	}

	public static int CountFiles(string directory, string extension)
	{
		if (!Directory.Exists(directory))
		{
			return 0;
		}
		return Directory.GetFiles(directory, extension).Length;
	}

	public static bool IsTransientIoException(Exception exception)
	{
		if (exception is UnauthorizedAccessException)
		{
			return true;
		}
		if (exception is IOException && !(exception is FileNotFoundException) && !(exception is DirectoryNotFoundException) && !(exception is PathTooLongException) && !(exception is EndOfStreamException))
		{
			if ((exception.HResult >> 16 & 0x1FFF) != 7)
			{
				return false;
			}
			int num = exception.HResult & 0xFFFF;
			if (num != 32 && num != 33 && num != 145)
			{
				return num == 1224;
			}
			return true;
		}
		return false;
	}

	public static async Task RetryAsync(Action work, string label, Func<bool> cancelCheck)
	{
		int delay = 100;
		int attempt = 1;
		while (true)
		{
			if (cancelCheck != null && cancelCheck())
			{
				throw new OperationCanceledException(label + CallerCheck.GetString(1061119092));
			}
			try
			{
				await Task.Run(work);
				return;
			}
			catch (Exception exception) when (IsTransientIoException(exception) && attempt < 12)
			{
			}
			if (cancelCheck != null && cancelCheck())
			{
				throw new OperationCanceledException(label + CallerCheck.GetString(1061119075));
			}
			await Task.Delay(delay);
			delay = Math.Min(delay * 2, 1000);
			attempt++;
		}
	}

	public static string ReadFileText(string path)
	{
		string empty = string.Empty;
		try
		{
			using StreamReader streamReader = new StreamReader(path);
			return streamReader.ReadToEnd();
		}
		catch (IOException)
		{
			return empty;
		}
	}

	public static bool WriteFileText(string text, string path)
	{
		bool result = false;
		try
		{
			using (StreamWriter streamWriter = File.CreateText(path))
			{
				streamWriter.Write(text);
			}
			return true;
		}
		catch (Exception)
		{
			return result;
		}
	}

	public static bool AppendTrailer(string path, string text, bool keepHeader)
	{
		string encoded = TextCrypto.ToBase64(text);
		byte[] payload = Encoding.UTF8.GetBytes(encoded);
		if (new FileInfo(path).Length < 6)
		{
			return false;
		}
		byte[] zeroHeader = new byte[4];
		for (int i = 0; i < zeroHeader.Length; i++)
		{
			zeroHeader[i] = 0;
		}
		try
		{
			byte[] header = new byte[4];
			using FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);
			if (fileStream.Length < 6)
			{
				fileStream.Close();
				return false;
			}
			if (keepHeader)
			{
				fileStream.Seek(0L, SeekOrigin.Begin);
				fileStream.Read(header, 0, header.Length);
				fileStream.Seek(0L, SeekOrigin.Begin);
				fileStream.Write(zeroHeader, 0, zeroHeader.Length);
			}
			fileStream.Seek(0L, SeekOrigin.End);
			byte[] marker = Encoding.UTF8.GetBytes(CallerCheck.GetString(1061125000));
			fileStream.Write(marker, 0, marker.Length);
			if (keepHeader)
			{
				fileStream.Write(header, 0, header.Length);
			}
			fileStream.Write(payload, 0, payload.Length);
			fileStream.Close();
		}
		catch (IOException)
		{
			return false;
		}
		return true;
	}

	public static void InvokeHandler(string first, string second)
	{
		object[] args = new object[2] { first, second };
		EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "", args);
	}

	public static byte[] StripTrailingMarker(byte[] data)
	{
		while (true)
		{
			int num = Array.LastIndexOf(data, (byte)10);
			if (num <= 0 || num >= data.Length)
			{
				break;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(CallerCheck.GetString(1061125051));
			bool flag = true;
			for (int i = 0; i < bytes.Length; i++)
			{
				if (data[num - bytes.Length + i] != bytes[i])
				{
					flag = false;
					break;
				}
			}
			if (!flag)
			{
				break;
			}
			byte[] array = new byte[num - bytes.Length];
			Array.Copy(data, array, array.Length);
			if (array.Length == data.Length)
			{
				break;
			}
			data = array;
		}
		return data;
	}

	public static string ReadTrailerText(string path, bool hasHeader)
	{
		byte[] array = File.ReadAllBytes(path);
		int num = Array.LastIndexOf(array, (byte)10);
		if (num > 0 && num < array.Length)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(CallerCheck.GetString(1061125051));
			byte[] array2 = new byte[num - bytes.Length];
			Array.Copy(array, array2, array2.Length);
			int num2 = num + 1;
			if (hasHeader)
			{
				num2 += 4;
			}
			byte[] array3 = new byte[array.Length - num2];
			Array.Copy(array, num2, array3, 0, array3.Length);
			return TextCrypto.FromBase64(Encoding.UTF8.GetString(array3));
		}
		return string.Empty;
	}
}
