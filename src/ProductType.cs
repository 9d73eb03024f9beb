/// <summary>
/// What a promo code grants; its name is the first field of the promo's data.
/// </summary>
public enum ProductType
{
	Character,
	Product,
	Upgrade,
	Powerup,
	Level
}
