/*
 * Checks on a Video that was never initialised that ResizeEvent fires once, with 640x480, after
 * both sides are set, and not again when a side returns to zero.
 */
using System.Collections.Generic;
using Xunit;

namespace Talnetec.Video.Tests {
    public class VideoTests {
        [Fact]
        public void ResizeEventFiresOnlyOnceBothSidesAreNonZero () {
            Video video = new Video ();
            List<string> sizes = new List<string> ();
            video.ResizeEvent += (sender, w, h) => sizes.Add (w + "x" + h);
            video.Width = 640;
            Assert.Empty (sizes);
            video.Height = 480;
            video.Height = 0;
            Assert.Equal (new string[] { "640x480" },sizes);
        }
    }
}
