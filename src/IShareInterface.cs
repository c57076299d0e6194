/*
 * Receivers for share results and for image save results, each with a message.
 */
using UnityEngine;

public interface IShareInterface
{
    void OnShareSuccessed(string message);
    void OnShareFailed(string message);

    void OnSaveImageSuccessed(string message);
    void OnSaveImageFailed(string message);
}
