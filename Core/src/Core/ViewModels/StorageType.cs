/*
 * Storage source kinds; Web is zero and so the default value.
 */
namespace CORE.ViewModels
{
    public enum StorageType
    {
        Web,
        Assets,
        Resource,
        File
    }
}
