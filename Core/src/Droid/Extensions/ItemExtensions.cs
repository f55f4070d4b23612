using System.Collections.Generic;
using System.Linq;
using Core.Model;

namespace Droid.Extensions
{
    public static class ItemExtensions
    {
        /// <summary>
        /// The position of the row with the item's label, or -1 (also for a null item).
        /// </summary>
        public static int GetIndexOfItem(this IEnumerable<Item> This, Item item)
        {
            return This.Select(i => i.Label).ToList().IndexOf(item?.Label);
        }
    }
}
