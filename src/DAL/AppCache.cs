/*
 * An empty subclass that gives this namespace its own CacheProvider type.
 */
using Freed.CacheProvider;

namespace SybeDex.DAL {
    class AppCache : CacheProvider {
    }
}
