namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// A buy address of one product found in the registry.
    /// </summary>
    public class MyCommerceModel
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string BuyPath { get; set; }
    }
}
