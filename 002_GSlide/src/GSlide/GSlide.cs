/*
 * Declares an empty GSlide class with only a parameterless constructor.
 */
namespace Gslide {
	public class GSlide {
		public GSlide() {
		}
	}
}
