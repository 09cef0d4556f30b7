// Stand-in for the Fortumo carrier-billing plug-in's payment status values.
namespace FortumoPay
{
	public enum MessageStatus
	{
		NotSent,
		Pending,
		Billed,
		Failed
	}
}
