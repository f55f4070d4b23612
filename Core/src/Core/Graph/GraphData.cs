/*
 * Holds graph items and their largest Value, which is recomputed each time Items is assigned. A
 * null or empty list gives MaxValue 0.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Graph
{
    public class GraphData
    {
        private List<GraphItem> _items;

        public int MaxValue { get; private set; }
        public List<GraphItem> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                // Changing the list in place does not update MaxValue; only assigning Items does.
                MaxValue = _items != null && _items.Count > 0 ? _items.Max(item => item.Value) : 0;
            }
        }
    }
}
