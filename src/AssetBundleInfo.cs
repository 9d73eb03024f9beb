/// <summary>
/// Download metadata for one asset bundle, read by unshown loading code.
/// </summary>
public class AssetBundleInfo
{
	public string url;
	public int version;
	public uint crc;
	public string name;
	public long size;
	public string[] languages;
	public UpdatePhase updatePhase;
}
