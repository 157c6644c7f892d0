/*
 * Checks that a key is refused, and that the copy then stays unlicensed but connected.
 */
using Xunit;

namespace HurricaneView.Tests
{
    public class NetworkHandlerTests
    {
        [Fact]
        public void AKeyIsRefusedAndTheCopyStaysUnlicensed()
        {
            using (Globals.MainForm = new Hurricanes())
            {
                char[] result = new char[256];
                // A nonzero return means InstallKey refused the key.
                Assert.NotEqual(0, NetworkHandler.InstallKey("Test User".ToCharArray(), "ABCD-1234".ToCharArray(), result));

                Assert.True(NetworkHandler.CheckNetworkStatus());
                Assert.Equal("DEFAULT", Globals.ArmStatus.Split('|')[3]);
                // The second ArmStatus field is expected to read "10" for this unlicensed copy.
                Assert.Equal("10", Globals.ArmStatus.Split('|')[1]);
                Assert.Equal("Connected", Globals.MainForm.toolStripStatusLabel_network.Text);
            }
        }
    }
}
