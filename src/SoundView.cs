/*
 * Base component whose helpers play the popup sound on open and close and the click sound on click
 * through the audio manager singleton.
 */
using UnityEngine;

namespace JALVETRO {
    public class SoundView:MonoBehaviour {

        protected virtual void Start() {
        }
        protected void onOpen() {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_popup);
        }

        protected void onClose() {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_popup);
        }

        protected void onClick() {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
        }
    }
}
