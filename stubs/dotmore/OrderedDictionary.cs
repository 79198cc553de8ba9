// Stand-in for dotmore's OrderedDictionary (mattmc3.dotmore.Collections.Generic): a dictionary that keeps insertion order.
namespace mattmc3.dotmore.Collections.Generic
{
    /// <summary>Dictionary whose entries keep the order they were added in.</summary>
    public class OrderedDictionary<TKey, TValue> : System.Collections.Generic.OrderedDictionary<TKey, TValue>
    {
    }
}
