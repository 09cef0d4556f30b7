// Stand-in for the Fortumo carrier-billing plug-in's payment request, filled in field by field.
namespace FortumoPay
{
	public class PaymentRequest
	{
		public string serviceId;
		public string appSecret;
		public int iconAndroidResourceId;
		public string productName;
		public bool consumable;
	}
}
