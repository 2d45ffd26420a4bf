using UnityEngine;
using Zenject;
using Xunit;

namespace Game.Tests
{
    public class ContainerTests
    {
        // The project context is built from the game's own installers: CursorInstaller binds its data and
        // makes a CursorProvider at install time, injected before its Awake.
        [Fact]
        public void ProjectInstallersInjectTheCursorProvider()
        {
            new GameHarness().Start();
            var provider = ProjectContext.Instance.Container.Resolve<CursorProvider>();
            Assert.Equal("CursorProvider", provider.gameObject.tag);
            provider.SetPointerCursor();
            Assert.Same(ProjectContext.Instance.Container.Resolve<CursorData>().pointerCursor, Cursor.texture);
        }
    }
}
