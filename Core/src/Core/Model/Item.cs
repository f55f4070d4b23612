/*
 * Generic entry pairing a label and sub-label with an arbitrary Data object.
 */
namespace Core.Model
{
    public class Item
    {
        public string Label { get; set; }
        public string SubLabel { get; set; }
        public object Data { get; set; }
    }
}
