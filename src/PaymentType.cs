/// <summary>
/// Price type of a shop item; the values are the database's PaymentTypeID.
/// </summary>
public enum PaymentType {
	None = 0,
	Coins = 1,
	Dollars = 2,
	SpecialToken = 3
}
