namespace RalraTo
{
	/// <summary>
	/// The items the virtual storage keeps balances of.
	/// </summary>
	public interface IVirtualAssets
	{
		VirtualItem[] GetVirtualItems();
	}
}
