public class SaveData {
	public static int coin = 0, highScore = 0, exp = 0;
	// Upgrade rows begin at level 1; advantage row 0 is no advantage.
	public static int level = 1, randAdvantage = 0;
	public static bool seOn = true, bgmOn = true;
}
