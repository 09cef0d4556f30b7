// Stand-in for the Google Play in-app billing plug-in's purchase object. No Google Play here,
// so nothing ever creates one.
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased
	}

	public string productId;
	public GooglePurchaseState purchaseState;
}
