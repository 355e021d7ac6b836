using Xunit;

namespace Dorvorio.Tests.TestSupport
{
    /// <summary>
    /// Tests that drive UnityEngine.FrameLoop (process-wide state) run in this collection, one at a
    /// time; each starts with FrameLoop.Reset(tempDir).
    /// </summary>
    [CollectionDefinition("FrameLoop", DisableParallelization = true)]
    public class FrameLoopCollection
    {
    }
}
