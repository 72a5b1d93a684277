/*
 * Shows a panel of color checkboxes and reports the player's choice to subscribers through
 * ColorPanelEvent. Init must run before Show, because Show walks the checkbox array that Init
 * collects. Init also subscribes to each checkbox's state change and to the close button's click,
 * and OnDestroy removes those same subscriptions. A checkbox turning on raises ColorChanged with
 * the color read from that checkbox's Colors component, while the close button raises PanelClosed
 * and hides the panel.
 */
using UnityEngine;
public delegate void ColorPanelHandler(object source, BuildSceneColorPanel.ColorPanelEventType type, Color color, Colors.ColorNames colorName);

public class BuildSceneColorPanel : PanelAbstract {
	public GameObject closeButton;
	public enum ColorPanelEventType { ColorChanged, PanelClosed };
	public event ColorPanelHandler ColorPanelEvent;
	
	static int instanceCount = 0;
	
	private UICheckbox[] _checkBoxes;
	
	/// <summary>
	/// Init turns the close button's collider off. When Init is called right after instantiation,
	/// as the part panel does, Start runs later and turns the collider back on.
	/// </summary>
	void Start() {
		if (closeButton != null) {
			BoxCollider closeButtonCollider = closeButton.GetComponent<BoxCollider>();
			closeButtonCollider.enabled = true;
		}
	}
	
	public override void Init() {
		if (closeButton != null) {
			BoxCollider closeButtonCollider = closeButton.GetComponent<BoxCollider>();
			closeButtonCollider.enabled = false;
		}
		
		instanceCount++;
		base.Init();
		PanelStateChangeEvent += HandleBasePanelStateChangeEvent;
		
		if (closeButton != null) {
			UIEventListener.Get(closeButton).onClick += OnClick;
		}
		
		_checkBoxes = gameObject.GetComponentsInChildren<UICheckbox>();
		foreach (UICheckbox chk in _checkBoxes) {
			chk.onStateChange += OnCheckBoxStateChange;
		}
	}
	
	void HandleBasePanelStateChangeEvent (object source, PanelState state) {
	}
	
	/// <summary>
	/// Only the first checkbox whose Colors value matches colorName is checked. Checking it can
	/// fire OnCheckBoxStateChange, so showing the panel may itself raise ColorChanged.
	/// </summary>
	public void Show(Colors.ColorNames colorName) {
		foreach (UICheckbox current in _checkBoxes) {
			
			Colors colors = current.gameObject.GetComponent<Colors>();
				if (colors.selectedColor == colorName) {
					current.isChecked = true;
					break;
				}
		}
		
		base.Show();
	}
	
	void OnClick(GameObject go) {
		ColorPanelEvent(this, ColorPanelEventType.PanelClosed, Color.black, Colors.ColorNames.Black);
		Hide();
	}
	
	void OnCheckBoxStateChange(bool state) {
		// Only a change to checked is reported, so switching from one box to another yields one
		// event for the newly checked box.
		if (ColorPanelEvent == null || !state) {
			return;
		}
		// The handler receives only the bool, so UICheckbox.current is used to find which checkbox
		// fired.
		UICheckbox checkbox = UICheckbox.current;
		Colors colors = checkbox.gameObject.GetComponent<Colors>();
		Color color = colors.getSelectedColor();
		ColorPanelEvent(this, ColorPanelEventType.ColorChanged, color, colors.selectedColor);
	}
	
	void OnDestroy() {
		foreach (UICheckbox chk in _checkBoxes) {
			chk.onStateChange -= OnCheckBoxStateChange;
		}
		
		if (closeButton != null) {
			UIEventListener.Get(closeButton).onClick -= OnClick;
		}
		
		PanelStateChangeEvent -= HandleBasePanelStateChangeEvent;
	}
}
