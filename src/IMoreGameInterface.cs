/*
 * Receivers for the more-games view: images downloaded, view shown, view hidden.
 */
using UnityEngine;

public interface IMoreGameInterface
{
	void OnMoreGameDownloadImagesFinished(string message);
	void OnMoreGameDidAppear(string message);
	void OnMoreGameDidDisappear(string message);
}
