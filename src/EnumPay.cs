/// <summary>
/// Pay points of the carrier billing. Null is the "nothing being bought" value the screens reset
/// to (and the default); SaveMePanel tests against None.
/// </summary>
public enum EnumPay
{
	Null,
	None,
	Continue,
	CounterfeiterCoins,
	CounterfeiterGrubs,
	Coins3000,
	Coins10000,
	Coins75000,
	Coins200000,
	Grubs2,
	Grubs12,
	Grubs30,
	Grubs80,
	GiftBagGreen,
	GiftBagOverflow,
	GiftBagLocalTyrant
}
