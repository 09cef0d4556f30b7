/// <summary>
/// The carrier the game bills through: Move = China Mobile, Link = China Unicom,
/// Telecom = China Telecom. The numeric value is reported to Umeng as the pay source.
/// </summary>
public enum Platform
{
	Move,
	Link,
	Telecom
}
