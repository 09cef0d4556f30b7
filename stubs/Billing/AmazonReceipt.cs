// Stand-in for the Amazon in-app purchasing plug-in's purchase receipt. Nothing here ever
// creates one.
public class AmazonReceipt
{
	public string sku;
}
