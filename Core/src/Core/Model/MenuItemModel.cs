namespace Core.Model
{
    public class MenuItemModel
    {
        public int Icon { get; set; } 
        public string Label { get; set; }
        /// <summary>
        /// Marks the entries that expand.
        /// </summary>
        public bool IsDowpDown { get; set; }
    }
}
