/*
 * Kinds of item exchanged with the API, with 0 meaning UnSet.
 */
namespace TalroRo.Models.Enums
{
    public enum ApiItemsEnum
    {
        UnSet = 0,
        Product = 1,
        InventoryDocument = 2,
        ClickAndCollectDocument = 3,
        Settings = 4
    }
}
