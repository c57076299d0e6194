/*
 * Receivers for in-app purchase events, each given a string message: purchase results, restore
 * outcomes, product request progress, product info and subscription status.
 */
using UnityEngine;

public interface IIAPInterface
{
	void OnPurchaseSuccess(string message);
	void OnPurchaseFailed(string message);
	void OnPurchaseCancelled(string message);
	void OnRestoreFailed(string message);
	void OnRestoreQuerySuccess(string message);
	void OnRestoreSuccess(string message);
	void OnRestoreCancelled(string message);
	void OnNoRestore(string message);
	void OnProductRequestBegin(string message);
	void OnProductRequestEnd(string message);
	void OnProductsNotReady(string message);
	void OnProductsInfos(string message);
	void OnSubscriptionStatus(string message);
}
