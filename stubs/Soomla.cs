// Stand-in of the Soomla store (billing): no payment is ever taken, so a purchase never completes.
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public static class StoreInventory
	{
		static Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId) => balances.TryGetValue(itemId, out int b) ? b : 0;
		public static void BuyItem(string itemId) => Debug.Log("Store: the purchase of " + itemId + " did not complete");

		// For a test's own call only.
		public static void GiveItem(string itemId, int amount) => balances[itemId] = GetItemBalance(itemId) + amount;
	}
}
