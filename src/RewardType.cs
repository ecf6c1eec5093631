/// <summary>
/// Three reward kinds: ad for currency, ad for doubled round currency, and save me.
/// </summary>
public enum RewardType
{
	AdForCurrency,
	AdForDoubleRoundCurrency,
	SaveMe
}
