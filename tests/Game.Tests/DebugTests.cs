using SRDebugger.Internal;
using SRF.Service;
using Xunit;

namespace Game.Tests
{
    public class DebugTests
    {
        // SROptions registers its container from its start-up hook, which the player runs before the first scene.
        [Fact]
        public void OptionsContainerIsRegisteredAtStart()
        {
            new GameHarness().Start();
            Assert.NotNull(SROptions.Current);
            Assert.Contains(SROptions.Current, SRServiceManager.GetService<InternalOptionsRegistry>().OptionContainers);
        }
    }
}
