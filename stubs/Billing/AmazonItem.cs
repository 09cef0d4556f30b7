// Stand-in for the Amazon in-app purchasing plug-in's item description; the game only names it
// as a list element type.
public class AmazonItem
{
}
