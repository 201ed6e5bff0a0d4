/*
 * A sealed ICryptoTransform that runs the base class's buffer checks, requiring whole blocks
 * within range, then passes the range to the engine's d method and returns inputCount. The base
 * class's TransformFinalBlock also calls it.
 */
using System.Security.Cryptography;

using Devart.Cryptography;

namespace Devart.Cryptography
{
	internal sealed class CipherTransformD : CipherTransformBase
	{
		public CipherTransformD(CipherEngine engine) : base(engine) {}

		public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// pass validation check in the base class
			ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			this.cipherEngine.d(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			return inputCount;
		}
	}
}
