/*
 * One battle tile in mission selection: Init fills icons, labels and the opponent image from a
 * BattleData and sets the lock state, and a click on an unlocked tile's forward button raises
 * BattleSelectEvent with the tile and its data.
 */
using UnityEngine;

public class BattleMissionBoxController : MonoBehaviour {

    public delegate void BattleSelectHandler(BattleMissionBoxController source, BattleData data);
    public event BattleSelectHandler BattleSelectEvent;

    public Transform lockSprite;
    public Transform lockedLayerOverlay;
    public MeshRenderer opponentRenderer;
    public UITexture opponentTexture;
    public GameObject forwardButton;
    public UILabel botsNeededLabel;
    public UILabel monetaryRewardLabel;
    public Icons icons;

    private BattleData _battleData;

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {

    }

    public void Init(BattleData data, bool isLocked)
    {
        this._battleData = data;

        this.icons.armor.SetActive(data.ArmorBotNeeded);
        this.icons.firepower.SetActive(data.FirepowerBotNeeded);
        this.icons.speed.SetActive(data.SpeedBotNeeded);

        this.lockSprite.gameObject.SetActive(isLocked);
        this.lockedLayerOverlay.gameObject.SetActive(isLocked);
        this.botsNeededLabel.text = data.BotsNeeded.ToString();
        this.monetaryRewardLabel.text = data.MonetaryReward.ToString();

        Texture2D tex = AssetManager.Instance.LoadTexture(data.OpponentImagePath);
        this.opponentTexture.mainTexture = tex;

        // A locked tile hides its forward button and never subscribes to clicks, so it cannot
        // raise the event.
        if (isLocked) {
            this.lockedLayerOverlay.gameObject.SetActive(true);
            this.forwardButton.SetActive(false);
        } else {
            UIEventListener.Get(this.forwardButton).onClick += HandleButtonClick;
            this.lockedLayerOverlay.gameObject.SetActive(false);

            // Opaque white leaves the opponent texture untinted on unlocked tiles.
            this.opponentTexture.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    private void HandleButtonClick(GameObject go)
    {
        // Raises the event with this tile and the BattleData stored by Init; a listener has to be
        // attached before the click, since the event is invoked without a null check.
        if (go == this.forwardButton) {
            this.BattleSelectEvent(this, this._battleData);
        }
    }
}
