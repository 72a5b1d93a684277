/*
 * Congratulations popup that fills its labels from localized format strings one frame after
 * Initialize and closes itself when its forward button is clicked.
 */
using System.Collections;
using UnityEngine;

namespace ConstructBotsUI
{
	public class PopupCongratsController : MonoBehaviour {
		
		public UIButton _forwardButton;
		
		public UILabel _labelSubhead;
		public UILabel _labelBody;
		
		public void Initialize(int packsUnlocked, int packsTotal, int packsToSelect)
		{
			StartCoroutine(updateText(packsUnlocked, packsTotal, packsToSelect));
		}
		
		private IEnumerator updateText(int packsUnlocked, int packsTotal, int packsToSelect)
		{
			yield return new WaitForEndOfFrame();
			// The body gets packsToSelect and a plural form chosen by whether it equals 1; the
			// subhead gets packsUnlocked and packsTotal. For example, 2, 5, 1 pass 1 and the true
			// flag to the body, and 2 and 5 to the subhead.
			_labelBody.text = string.Format(Localization.instance.Get("Congrats.Body"), packsToSelect, PrefabList.instance.LocalizePlural(packsToSelect == 1));
			_labelSubhead.text = string.Format(Localization.instance.Get("Congrats.Subhead"), packsUnlocked, packsTotal);
		}
		
		private void Start()
		{
			UIEventListener.Get(_forwardButton.gameObject).onClick += OnButtonClicked;
		}

		private void OnButtonClicked(GameObject go)
		{
			// The handler unsubscribes itself from the button's listener before destroying the
			// popup.
			UIEventListener.Get(go).onClick -= OnButtonClicked;
			Destroy(gameObject);
		}
		
	}
}
