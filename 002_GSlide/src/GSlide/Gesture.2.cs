namespace Gslide
{
    public class Gesture
    {
        public Gesture() { }

        public int startX;
        public int startY;
        public int endX;
        public int endY;
    }
}
