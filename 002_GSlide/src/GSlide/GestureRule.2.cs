using System.Drawing;

namespace Gslide
{
    public class GestureRule
    {
        public string name;
        public Rectangle rectangle;
        public bool relative;
        public int minTime;
        public int maxTime;
        public string eventHandler;
        public GestureRule(int x, int y, int w, int h)
        {
            rectangle = new Rectangle(x, y, w, h);
        }
    }
}
