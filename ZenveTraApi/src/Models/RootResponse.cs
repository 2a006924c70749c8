namespace ZenveTraApi.Models
{
    /// <summary>
    /// Links to the service's resources, returned by GET /root.
    /// </summary>
    public class RootResponse
    {
        public string Root { get; set; }
        public string Product { get; set; }
        public string InventoryDocuments { get; set; }
        public string Settings { get; set; }
        public string JsOperations { get; set; }
    }
}
