using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void PowerOnReachesTheSplashAndPowerShutsDown()
        {
            using (var device = new Device())
            {
                device.PowerOn();
                Assert.False(device.PoweredOff);
                Assert.True(device.Get<bool>(() => Core.UI.FontLoader.HasLanguagesInFlash()));
                Assert.False(System.IO.File.Exists(device.Card("Languages.dat")));
                device.Press("p");
                device.WaitPoweredOff(30);
            }
        }
    }
}
