using System;
using System.Security.Cryptography;

using Devart.Cryptography;

namespace Devart.Cryptography
{
	/// <summary>
	/// Common ICryptoTransform wrapper over a CipherEngine. Block sizes are reported in bytes as
	/// BlockSize / 8, so a BlockSize of 64 gives 8.
	/// </summary>
	internal abstract class CipherTransformBase : ICryptoTransform
	{
		protected CipherEngine cipherEngine;

		public CipherTransformBase(CipherEngine owner)
		{
			cipherEngine = owner;
		}

		/// <summary>
		/// Readonly property, always gets true.
		/// </summary>
		bool ICryptoTransform.CanReuseTransform{ get { return true; } }

		/// <summary>
		/// Readonly property, always gets true.
		/// </summary>
		bool ICryptoTransform.CanTransformMultipleBlocks{ get { return true; } }

		/// <summary>
		/// Readonly property - input block size.
		/// </summary>
		int ICryptoTransform.InputBlockSize { get { return cipherEngine.BlockSize / 8; } }

		/// <summary>
		/// Readonly property - output block size.
		/// </summary>
		int ICryptoTransform.OutputBlockSize { get { return cipherEngine.BlockSize / 8; } }

		/// <summary>
		/// As this is an abstract class, overriden by concrete implementation. No implementation here.
		/// </summary>
		public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// The base does nothing and reports zero bytes written.
			return 0;
		}

		/// <summary>
		/// No reason to override this.
		/// </summary>
		public virtual byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			// The output has the same length as the input. No padding is added or removed, so
			// subclasses that validate require whole blocks here too; no input gives no output.
			byte[] result = new byte[inputCount];
			if (inputCount > 0)
				TransformBlock(inputBuffer, inputOffset, inputCount, result, 0);
			return result;
		}

		/// <summary>
		/// Common encryptor/decryptor validation method. No reason to override.
		/// </summary>
		protected void ValidateBuffers(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			if (inputBuffer == null)
			{
				throw new ArgumentNullException("inputBuffer");
			}
			if (outputBuffer == null)
			{
				throw new ArgumentNullException("outputBuffer");
			}
			if (inputOffset < 0)
			{
				throw new ArgumentOutOfRangeException("Negative offset is invalid");
			}
			// Rejects empty input, counts that are not multiples of the block size in bytes, and
			// counts longer than the buffer.
			if (inputCount <= 0 || inputCount % (cipherEngine.BlockSize / 8) != 0 || inputCount > inputBuffer.Length)
			{
				throw new ArgumentException("Invalid input arguments");
			}
			// Offset plus count must fit in the buffer: a length of 16 with a count of 16 fails at
			// offset 1.
			if (inputBuffer.Length - inputCount < inputOffset)
			{
				throw new ArgumentException("Input buffer doesn't contain enough data");
			}

		}
		#region Dispose
		public void Dispose()
		{
			// After Dispose the engine is null, so any later transform call fails.
			cipherEngine = null;
		}
		#endregion

	}
}
