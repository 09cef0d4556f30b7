// Stand-in for the Fortumo carrier-billing plug-in's payment response, handed to the callback of
// Fortumo.QueryPaymentResponse.
namespace FortumoPay
{
	public class PaymentResponse
	{
		public MessageStatus billingStatus;
		public string serviceId;
		public string creditAmount;
	}
}
