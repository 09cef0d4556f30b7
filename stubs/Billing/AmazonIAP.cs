// Stand-in for the Amazon in-app purchasing plug-in's request API. No Amazon store here: an item
// data request is answered at once with AmazonIAPManager.itemDataRequestFailedEvent.
public class AmazonIAP
{
	public static void initiateItemDataRequest(string[] items)
	{
		AmazonIAPManager.RaiseItemDataRequestFailed();
	}
}
