/*
 * A sealed ICryptoTransform that validates the buffers through the base class, passes the whole
 * range to the engine's a method, and returns inputCount unchanged.
 */
using System.Security.Cryptography;

namespace Devart.Cryptography
{
	internal sealed class CipherTransformA : CipherTransformBase
	{
		public CipherTransformA(CipherEngine engine) : base(engine) {}

		public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			cipherEngine.a(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			return inputCount;
		}
	}
}
