// Stand-in for the Google Play in-app billing plug-in's product (SKU) description; the game only
// names it as a list element type.
public class GoogleSkuInfo
{
}
