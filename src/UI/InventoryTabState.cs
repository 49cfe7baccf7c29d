/*
 * Tab identifiers whose values are also the indexes of the Inventory's pages.
 */
namespace ZalbeTix.UI
{
    public enum InventoryTabState
	{
		Weapons = 0,
		Backgrounds = 1
	}
}
