// Stand-in for the Umeng game-analytics SDK's GA class: records each call in Analytics.Events.
// Pay's five-argument overload takes the game's own Platform enum, as the game calls it.
namespace Umeng
{
	public class GA : Analytics
	{
		public static void StartLevel(string level)
		{
			Record("StartLevel", level);
		}

		public static void FinishLevel(string level)
		{
			Record("FinishLevel", level);
		}

		public static void Pay(double cash, int source, double coin)
		{
			Record("Pay", cash, source, coin);
		}

		public static void Pay(double cash, global::Platform source, string item, int amount, double price)
		{
			Record("Pay", cash, source, item, amount, price);
		}

		public static void Buy(string item, int amount, double price)
		{
			Record("Buy", item, amount, price);
		}

		public static void Use(string item, int amount, double price)
		{
			Record("Use", item, amount, price);
		}

		public static void ProfileSignIn(string userId)
		{
			Record("ProfileSignIn", userId);
		}

		public static void ProfileSignOff()
		{
			Record("ProfileSignOff");
		}

		public static void SetUserLevel(int level)
		{
			Record("SetUserLevel", level);
		}

		public static void Bonus(double coin, int source)
		{
			Record("Bonus", coin, source);
		}
	}
}
