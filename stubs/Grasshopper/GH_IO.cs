// Stand-in for GH_IO: the writer and reader a component saves to and loads from, and a chunk that keeps
// the values by name.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetInt32(string itemName, int itemValue);
    }

    public interface GH_IReader
    {
        bool TryGetInt32(string itemName, ref int itemValue);
    }

    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public GH_Chunk(string name) { Name = name; }

        public string Name { get; }

        public void SetInt32(string itemName, int itemValue) => _items[itemName] = itemValue;

        public bool TryGetInt32(string itemName, ref int itemValue)
        {
            if (!_items.TryGetValue(itemName, out object value) || !(value is int i)) return false;
            itemValue = i;
            return true;
        }
    }
}
