/*
 * The GPU side of a SlimNode: the buffers a platform renderer uploads for the node. Disposing it
 * frees them.
 */
using System;

namespace Common.BimEngine
{
	public interface ISlimNodeGPU : IDisposable
	{
	}
}
