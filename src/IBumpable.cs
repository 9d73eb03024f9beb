/// <summary>
/// An obstacle that reacts when the player runs into it, by the side that was hit.
/// </summary>
public interface IBumpable {
	void BumpFront();
	void BumpBack();
	void BumpLeft();
	void BumpRight();
}
