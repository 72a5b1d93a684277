/*
 * Fills one bot entry on the mission select screen from a BotData: its name, its win-loss record,
 * three stat sliders and its faction logo, then unchecks its selection box.
 */
using UnityEngine;

public class MissionSelectBotBoxController : MonoBehaviour
{
    #region MEMBERS

    public UILabel titleLabel;
    public UILabel winlossLabel;

    public UISlider armorStatSlider;
    public UISlider firepowerStatSlider;
    public UISlider speedStatSlider;

    public MeshRenderer planeMeshRenderer;
    public UITexture planeTexture;

    public GameObject autobotLogo;
    public GameObject decepticonLogo;

    public UICheckbox selectedBox;

    #endregion

    /// <summary>
    /// Called on the first frame.
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// Called every frame.
    /// </summary>
    void Update()
    {

    }

    public void Init(BotData bot)
    {
        titleLabel.text = bot.Name;
        // Each number is padded to two digits, so 3 wins and 12 losses show as "03-12".
        winlossLabel.text = string.Format("{0:00}-{1:00}", bot.Wins, bot.Losses);

        armorStatSlider.sliderValue = bot.GetShield();
        firepowerStatSlider.sliderValue = bot.GetFirePower();
        speedStatSlider.sliderValue = bot.GetSpeed();

        // Shows only the logo that matches the faction; any other faction leaves both hidden.
        autobotLogo.SetActive(bot.Faction == BotData.Factions.Autobot);
        decepticonLogo.SetActive(bot.Faction == BotData.Factions.Decepticon);

        selectedBox.isChecked = false;
    }
}
