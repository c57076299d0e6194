/*
 * Permission request results, each reported with its request code string.
 */
using UnityEngine;

public interface IPermissionInterface
{
    void onPermissionGranted(string requestCode);
    void onPermissionDenied(string requestCode);
}
