using System.Drawing;
using Cocos2d;
using TowerDefense;
using Xunit;

namespace TowerDefense.Tests
{
    public class EngineTests
    {
        static Color ImageColor(string file)
        {
            using (Bitmap bitmap = new Bitmap(TextureManager.Instance.BasePath + file))
            {
                Color c = bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
                return Color.FromArgb(c.R, c.G, c.B);
            }
        }

        static void AssertNear(Color expected, Color actual)
        {
            Assert.True(System.Math.Abs(expected.R - actual.R) < 6 && System.Math.Abs(expected.G - actual.G) < 6
                && System.Math.Abs(expected.B - actual.B) < 6, "expected " + expected + " but saw " + actual);
        }

        [Fact]
        public void TitleMovesToStartScreenAfterOneSecond()
        {
            GameWindow window = GameWindow.Instance;
            window.RunTitle();
            window.Tick(10, 0.05f);
            AssertNear(ImageColor("Resources/start/title.jpg"), window.PixelAt(20, 20));
            window.Tick(12, 0.05f);
            AssertNear(ImageColor("Resources/start/startbk.jpg"), window.PixelAt(20, 20));
        }
    }
}
