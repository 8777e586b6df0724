using System.Collections;

namespace Gslide
{
    public static class GestureHandler
    {
        public static ArrayList GestureHistory;

        public static void evaluateGesture(Gesture g)
        {
        }
    }
}
