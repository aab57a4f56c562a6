using System;

public class DecimalUtils
{
	/// <summary>
	/// Rounds to the nearest value with that many decimals, a tie going toward zero:
	/// HalfDown(0.125m, 2) gives 0.12, HalfDown(0.1251m, 2) gives 0.13.
	/// </summary>
	public static decimal HalfDown(decimal value, int decimals)
	{
		decimal scale = (decimal)Math.Pow(10, decimals);
		decimal scaled = value * scale;
		decimal rounded = decimal.Truncate(scaled);
		if (Math.Abs(scaled - rounded) > 0.5m)
		{
			rounded += Math.Sign(scaled);
		}
		return rounded / scale;
	}
}
