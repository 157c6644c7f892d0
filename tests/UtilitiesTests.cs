using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HurricaneView.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void AreaStringSplitsAtTheFirstBar()
        {
            string area = "Hurricane Ernesto|http://www.ssd.noaa.gov/goes/flt/t1/";
            Assert.Equal("Hurricane Ernesto", Utilities.DecodeAreaTag(area));
            Assert.Equal("http://www.ssd.noaa.gov/goes/flt/t1/", Utilities.DecodeAreaUrl(area));
            Assert.Equal("a|b", Utilities.DecodeAreaUrl("tag|a|b"));

            Assert.Equal("Ernesto", Utilities.DecodeAreaTag("Ernesto"));
            Assert.Equal("Ernesto", Utilities.DecodeAreaUrl("Ernesto"));
        }

        [Theory]
        // preload, load stop, load start, manage buffer, expected change, expected Preload
        [InlineData(true, 0, 0, true, true, false)]      // any load reaches a stop of 0: preloading ends
        [InlineData(true, 101, 0, true, false, true)]    // no load reaches 101: preloading goes on
        [InlineData(false, 101, 100, true, true, true)]  // any load is at or below 100: preloading resumes
        [InlineData(false, 101, -1, true, false, false)] // no load is at or below -1: stays off
        [InlineData(true, 0, 0, false, false, true)]     // ManageBuffer off: nothing changes
        public void BufferManagementFollowsTheMemoryLoad(bool preload, int stop, int start, bool manage, bool changed, bool preloadAfter)
        {
            Globals.Settings = new Settings { Preload = preload, ManagedMemoryLoadStop = stop, ManagedMemoryLoadStart = start, ManageBuffer = manage };

            Assert.Equal(changed, Utilities.ChangeBufferManagement(preload));
            Assert.Equal(preloadAfter, Globals.Settings.Preload);
        }
    }
}
