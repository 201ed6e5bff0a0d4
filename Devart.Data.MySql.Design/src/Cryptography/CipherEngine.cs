using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
	/// <summary>
	/// 64-bit block cipher on the framework's TripleDES; the key is the SHA-256 hash of the bytes
	/// given (any length). The Dynamic methods take any length: whole blocks run in CBC mode from
	/// the IV, and a shorter last block is XORed with the encrypted last cipher block (or the IV),
	/// so the output is exactly as long as the input.
	/// </summary>
	internal class CipherEngine
	{
		byte[] key;

		public int BlockSize
		{
			get { return 64; }
		}

		public void SetKey(byte[] key)
		{
			byte[] hash;
			using (SHA256 sha = SHA256.Create())
				hash = sha.ComputeHash(key);
			this.key = new byte[24];
			Array.Copy(hash, this.key, 24);
		}

		public void EncryptDynamic(byte[] src, int srcOffset, int count, byte[] dst, int dstOffset, byte[] iv)
		{
			Dynamic(src, srcOffset, count, dst, dstOffset, iv, true);
		}

		public void DecryptDynamic(byte[] src, int srcOffset, int count, byte[] dst, int dstOffset, byte[] iv)
		{
			Dynamic(src, srcOffset, count, dst, dstOffset, iv, false);
		}

		// Whole blocks: a and b in ECB mode, c and d in CBC mode from a zero IV within one call.
		internal void a(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Transform(CipherMode.ECB, true, input, inputOffset, inputCount, output, outputOffset, null);
		}

		internal void b(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Transform(CipherMode.ECB, false, input, inputOffset, inputCount, output, outputOffset, null);
		}

		internal void c(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Transform(CipherMode.CBC, true, input, inputOffset, inputCount, output, outputOffset, new byte[8]);
		}

		internal void d(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
		{
			Transform(CipherMode.CBC, false, input, inputOffset, inputCount, output, outputOffset, new byte[8]);
		}

		void Dynamic(byte[] src, int srcOffset, int count, byte[] dst, int dstOffset, byte[] iv, bool encrypt)
		{
			int whole = count - count % 8;
			if (whole > 0)
				Transform(CipherMode.CBC, encrypt, src, srcOffset, whole, dst, dstOffset, iv);
			if (whole == count)
				return;
			byte[] feedback = new byte[8];
			if (whole == 0)
				Array.Copy(iv, feedback, 8);
			else if (encrypt)
				Array.Copy(dst, dstOffset + whole - 8, feedback, 0, 8);
			else
				Array.Copy(src, srcOffset + whole - 8, feedback, 0, 8);
			Transform(CipherMode.ECB, true, feedback, 0, 8, feedback, 0, null);
			for (int i = whole; i < count; i++)
				dst[dstOffset + i] = (byte)(src[srcOffset + i] ^ feedback[i - whole]);
		}

		void Transform(CipherMode mode, bool encrypt, byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, byte[] iv)
		{
			if (key == null)
				throw new InvalidOperationException("The key is not set.");
			using (TripleDES algorithm = TripleDES.Create()) {
				algorithm.Mode = mode;
				algorithm.Padding = PaddingMode.None;
				using (ICryptoTransform transform = encrypt ? algorithm.CreateEncryptor(key, iv ?? new byte[8]) : algorithm.CreateDecryptor(key, iv ?? new byte[8])) {
					byte[] result = transform.TransformFinalBlock(input, inputOffset, inputCount);
					Array.Copy(result, 0, output, outputOffset, inputCount);
				}
			}
		}
	}
}
