/*
 * One process-wide Hashtable that every user of CacheManager.registry shares.
 */
using System.Collections;

namespace Scroller
{
    public static class CacheManager
    {
        public static Hashtable registry = new Hashtable();
    }
}
