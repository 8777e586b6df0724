/*
 * Holds a static ArrayList field for gesture history and an evaluation entry point.
 */
using System.Collections;

namespace GSlide
{
	public static class GestureHandler
	{
		public static ArrayList GestureHistory;

		public static void evaluateGesture(Gesture g) {
		}
	}
}
