/*
 * A sealed ICryptoTransform that runs the base class's buffer checks (non-null buffers, whole
 * blocks within range), then passes the range to the engine's c method and reports inputCount.
 */
using System.Security.Cryptography;

namespace Devart.Cryptography
{
	internal sealed class CipherTransformC : CipherTransformBase
	{
		public CipherTransformC(CipherEngine engine) : base(engine) {}

		public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// pass validation check in the base class
			ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			cipherEngine.c(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			return inputCount;
		}
	}
}
