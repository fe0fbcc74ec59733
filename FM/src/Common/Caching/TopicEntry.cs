/*
 * Table row type whose Data holds a single TopicMobile and adds no fields.
 */
using Common.Caching;
using FM.Service;

namespace FM.Common.Caching
{
    class TopicEntry : CacheEntry<TopicMobile>
    {
    }
}
