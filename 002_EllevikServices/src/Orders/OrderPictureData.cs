/*
 * Carries one picture for an order: its type id and picture URL.
 */
namespace Ellevik.Services.Orders
{
    public class OrderPictureData
    {
        public int OrderPictureTypeId { get; set; }
        public string PictureUrl { get; set; }
    }
}
