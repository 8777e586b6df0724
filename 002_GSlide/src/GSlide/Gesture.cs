/*
 * Records a gesture's start and end points as plain integer coordinates.
 */
namespace GSlide
{
	public class Gesture
	{
		public int startX;
		public int startY;
		public int endX;
		public int endY;

		public Gesture()
		{

		}
	}
}
