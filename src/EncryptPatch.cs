/*
 * Encrypts and decrypts byte arrays with DES, using a fixed key and IV taken from this class's
 * static strings, and zips or unzips a single entry. UpdateManager runs its local signature file
 * through DecryptDES on read and EncryptDES on write, so both directions must keep the same key
 * and IV. compressData builds the archive as a temporary file in the working directory and reads
 * it back. decompressData works entirely in memory through BytesToStream.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;

public class EncryptPatch
{
	public static string PACKAGEDATA = "packagedata.bin";
	public static string PACKAGECFG = "package.bin";

	/// <summary>
	/// Both strings are turned into bytes with UTF-8 on every call, and DES needs exactly 8 bytes
	/// for each. Any other length makes CreateEncryptor or CreateDecryptor throw, and the methods
	/// then return null.
	/// </summary>
	private static string sKey = "KEY_HERE";
	private static string sIV = "IV__HERE";

	/// <summary>
	/// Writes the whole input through a DES encryptor into a memory stream. Padding always adds
	/// bytes, so the output is the input length rounded up to the next multiple of 8: 13 bytes give
	/// 16, and 16 give 24. Any exception, including one from a null input, is swallowed and
	/// returned as null.
	/// </summary>
	public static byte[] EncryptDES(byte[] encryptdata)
	{
		try
		{
			byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(sKey);
			byte[] rgbIV = System.Text.Encoding.UTF8.GetBytes(sIV);
			byte[] inData = encryptdata;
			DESCryptoServiceProvider dcsp = new DESCryptoServiceProvider();
			MemoryStream mStream = new MemoryStream();
			using (CryptoStream cStream = new CryptoStream(mStream, dcsp.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write))
			{
				cStream.Write(inData, 0, inData.Length);
				// This must run before ToArray, because the final padded block only reaches
				// mStream when the transform is flushed.
				cStream.FlushFinalBlock();
			}
			return mStream.ToArray();
		}
		catch
		{
			return null;
		}
	}
	
	/// <summary>
	/// Reverses EncryptDES with the same key and IV. Input whose length is not a multiple of 8, or
	/// whose padding does not check out, throws inside the try and yields null, so callers must
	/// cope with a null array.
	/// </summary>
	public static byte[] DecryptDES(byte[] decryptdata)
	{
		try
		{
			byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(sKey);
			byte[] rgbIV = System.Text.Encoding.UTF8.GetBytes(sIV);
			byte[] inData = decryptdata;
			DESCryptoServiceProvider dcsp = new DESCryptoServiceProvider();
			MemoryStream mStream = new MemoryStream();
			using (CryptoStream cStream = new CryptoStream(mStream, dcsp.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write))
			{
				cStream.Write(inData, 0, inData.Length);
				cStream.FlushFinalBlock();
			}	
			return mStream.ToArray();
		}
		catch
		{
			return null;
		}
	}

	//压缩
	public static byte[] compressData(byte[] sourceData)
	{
		// The archive is built on disk under this fixed name, read back into memory and then
		// deleted.
		string filePath = "outtmp.zip";
		
		using (ZipOutputStream OutputStream = new ZipOutputStream(File.Create(filePath)))
		{ 
			// Compression Level: 0-9, 9 == Highest.
			OutputStream.SetLevel(9);
			
			// Creating a new compression entry (Passing the file name which will be shown inside the compressed file)
			ZipEntry entry = new ZipEntry("out.bin");
			// A fixed entry timestamp means the entry's time does not depend on when the call
			// runs.
			entry.DateTime = new System.DateTime(2015, 5, 1, 12, 0, 0);
			OutputStream.PutNextEntry(entry);
			
			int cacheSize = 4096; // 4KB buffer.
			int dataPos   = 0;
			// Writes the source in 4096-byte slices: 10000 bytes go out as 4096, 4096 and then
			// 1808, and the loop ends. An empty array takes the first branch with a zero-length
			// write.
			while (true)
			{
				int dataSize = sourceData.Length - dataPos;
				
				if (dataSize <= cacheSize)
				{
					OutputStream.Write(sourceData, dataPos, dataSize);
					dataPos += dataSize;
					break;
				}
				else
				{
					OutputStream.Write(sourceData, dataPos, cacheSize);
					dataPos += cacheSize;
				}
			} 
			
			// Finishing & Closing the compression stream
			OutputStream.Finish();
			OutputStream.Close();
		} 
		
		byte[] buffer = null;
		// The whole temporary archive is read into one buffer with a single Read call.
		using (FileStream fs = File.OpenRead(filePath))   // Open the file
		{
		  int fileLength = (int)fs.Length;
		  buffer = new byte[fileLength];
		  fs.Read(buffer, 0, fileLength);
		  fs.Close();
		}
		
		File.Delete(filePath);
		
		return buffer;
	}
	
	//解压
	public static byte[] decompressData(byte[] compressedData)
	{
		// Every entry whose name is not a directory is read into a fresh buffer, so with several
		// entries only the last is returned. With no file entries the result is null.
		Stream fis = BytesToStream(compressedData);
		byte[] buffer = null;
		using (ZipInputStream InputStream = new ZipInputStream(fis))
		{
			// Walk through every entry in the compressed stream (In our case a single file)
			ZipEntry theEntry;
			while ((theEntry = InputStream.GetNextEntry()) != null)
			{		
				string directoryName = Path.GetDirectoryName(theEntry.Name);
				string fileName      = Path.GetFileName(theEntry.Name);
				
				// Is it a file ?
				if (fileName != String.Empty)
				{
					int size = 4096; // 4K
					int pos = 0;
					buffer = new byte[InputStream.Length];
					// Reads in 4096-byte steps up to the entry length the stream reports, moving
					// pos by the count actually read.
					while (true)
					{	
						int dataSize = (int)InputStream.Length - pos;
						if (dataSize <= size)
						{
							int read = InputStream.Read(buffer, pos, dataSize);
							pos += read;
							break;
						}
						else
						{
							int read = InputStream.Read(buffer, pos, size);
							pos += read;
						}
					}
				}
			}
		} // End of using InputStream
		return buffer;
	}
	
	/// <summary>
	/// Reads stream.Length bytes from the current position, then rewinds to the start so the caller
	/// can read the stream again.
	/// </summary>
	public static byte[] StreamToBytes(Stream stream)
	{
		byte[] bytes = new byte[stream.Length];
		stream.Read(bytes, 0, bytes.Length);
		
		// 设置当前流的位置为流的开始
		stream.Seek(0, SeekOrigin.Begin);
		return bytes;
	}
	
	/// <summary>
	/// decompressData uses this to feed ZipInputStream from memory.
	/// </summary>
	public static Stream BytesToStream(byte[] bytes)
	{
		Stream stream = new MemoryStream(bytes);
		return stream;
	}
}
