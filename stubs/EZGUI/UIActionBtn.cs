// Stand-in for the sprite UI kit's UIActionBtn: a button that acts when tapped; everything it needs is on UIButton.
public class UIActionBtn : UIButton
{
}
