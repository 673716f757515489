using FlexNA.Framework.Application;
using FlexNA.Framework.Resources;
using Xunit;

namespace FlexNA.Tests
{
    public class HostTests
    {
        [Fact]
        public void AppStartsWithItsFormContentAndScreen()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames(2);
                Assert.NotNull(FlexApp.WindowsForm);
                Assert.True(Textures.Loaded && Fonts.Loaded && Effects.Loaded);
            }
        }
    }
}
