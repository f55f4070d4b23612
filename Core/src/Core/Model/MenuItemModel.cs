namespace Core.Model
{
    /// <summary>
    /// IsDowpDown keeps its name as it stands; it marks entries that expand.
    /// </summary>
    public class MenuItemModel
    {
        public int Icon { get; set; } 
        public string Label { get; set; }
        public bool IsDowpDown { get; set; }
    }
}
