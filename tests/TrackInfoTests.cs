/*
 * Checks that a track counts as empty until it has both an artist and a title, and that Clear
 * empties it again, leaving FileName an empty string rather than null.
 */
using mValneLix.Core;
using Xunit;

namespace mValneLix.Tests
{
    public class TrackInfoTests
    {
        [Fact]
        public void TrackIsEmptyWithoutArtistAndTitleAndAgainAfterClear()
        {
            TrackInfo track = new TrackInfo { Player = "VLC", FileName = "a.mp3", Artist = "A-ha" };
            Assert.True(track.IsEmpty());

            track.Title = "Take On Me";
            Assert.False(track.IsEmpty());

            track.Clear();
            Assert.True(track.IsEmpty());
            Assert.Equal(string.Empty, track.FileName);
        }
    }
}
