/*
 * Checks that every picture path named by the tutorial slides exists as a file under the app's src
 * folder. It climbs from the test output directory to the first parent that holds
 * 002_WirelessAudio.
 */
using System;
using System.IO;
using System.Linq;
using WirelessAudio.ViewModels;
using Xunit;

namespace WirelessAudio.Tests.Alarms
{
    public class TutorialPicturesTests
    {
        [Fact]
        public void Every_tutorial_slide_shows_a_picture_the_app_ships()
        {
            var slides = new TutorialViewModel(new Views.TutorialView.TutorialView()).TutorialModelItems;
            var dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "002_WirelessAudio"))) dir = Path.GetDirectoryName(dir);
            // The app's csproj ships src/Resources/Images/**/*.png as Resource under /Resources/Images/.
            var pictures = slides.Select(s => s.TopImageSource).Concat(slides.Take(4).Select(s => s.RightImageSource)).ToList();
            // The count is one top image per slide plus right images of the first four slides, so
            // 9 holds only with five slides.
            Assert.Equal(9, pictures.Count);
            foreach (var picture in pictures)
            {
                Assert.StartsWith("/Resources/Images/", picture);
                Assert.True(File.Exists(Path.Combine(dir, "002_WirelessAudio", "src" + picture)), picture);
            }
        }
    }
}
