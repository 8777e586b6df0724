/*
 * Holds one process-wide Hashtable, registry, shared through a static class.
 */
using System.Collections;

namespace GSlide
{
	public static class CacheManager
	{
		public static Hashtable registry = new Hashtable();
	}


}
