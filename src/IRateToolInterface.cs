/*
 * Notices that the store product view is about to show or has been dismissed.
 */
using UnityEngine;

public interface IRateToolInterface
{
	void willShowStoreProductViewController(string message);
	void dismissedStoreProductViewController(string message);
}
