/*
 * Fills in the panel for the top-ranked player. It finds its child UI widgets by name and marks
 * the entry as the local player's when the names match. It then picks one of four background
 * sprites from that flag and the Facebook/global mode. The shown name comes from the Facebook
 * controller in Facebook mode when one exists, and otherwise from the network record. The score,
 * the rank icon and the mode's master label and icon follow.
 */
using UnityEngine;

public class BestPlayerInRankingElement : MonoBehaviour
{
    [Header("Panel Sprites")]
    public Sprite globalPlayer;
    public Sprite globalLocalPlayer;
    public Sprite fbPlayer;
    public Sprite fbLocalPlayer;

    [Header("Master Icons")]
    public Sprite globalMasterIcon;
    public Sprite fbMasterIcon;

    /// <summary>
    /// These widget references are filled by DefineConnections and stay unset until InitializePanel
    /// runs.
    /// </summary>
    private UnityEngine.UI.Image panelImage;
    private UnityEngine.UI.Text nameText;
    private UnityEngine.UI.Text scoreText;
    private UnityEngine.UI.Image rankIcon;
    private UnityEngine.UI.Text masterText;
    private UnityEngine.UI.Image masterIcon;

    /// <summary>
    /// Starts false, and only InitializePanel changes it, setting it to true when the player name
    /// matches the stored local name.
    /// </summary>
    private bool isLocalPlayer = false;

    private void DefineConnections()
    {
        panelImage = transform.FindDeepChild("PanelImage").GetComponent<UnityEngine.UI.Image>();
        nameText = transform.FindDeepChild("Name").GetComponent<UnityEngine.UI.Text>();
        scoreText = transform.FindDeepChild("Score").GetComponent<UnityEngine.UI.Text>();
        rankIcon = transform.FindDeepChild("RankIcon").GetComponent<UnityEngine.UI.Image>();
        masterText = transform.FindDeepChild("MasterText").GetComponent<UnityEngine.UI.Text>();
        masterIcon = transform.FindDeepChild("MasterIcon").GetComponent<UnityEngine.UI.Image>();
    }

    /// <summary>
    /// fbMode chooses the Facebook or global sprites, name source and master label, while
    /// rank_score drives both the score text and the rank icon.
    /// </summary>
    public void InitializePanel(NetworkRanksRankingPlayer player, bool fbMode)
    {
        DefineConnections();

        var fbController = FindObjectOfType<FacebookController>();

        if (player.name == FindObjectOfType<UserPreferences>().playerData.playerName)
        {
            isLocalPlayer = true;
        }

        var rankedController = FindObjectOfType<RankedDataController>();

        // The four branches cover every combination of fbMode and isLocalPlayer; for example,
        // fbMode true with a non-local player gives fbPlayer.
        if (!fbMode && !isLocalPlayer)
        {
            panelImage.sprite = globalPlayer;
        }
        else if (!fbMode && isLocalPlayer)
        {
            panelImage.sprite = globalLocalPlayer;
        }
        else if (fbMode && !isLocalPlayer)
        {
            panelImage.sprite = fbPlayer;
        }
        else if (fbMode && isLocalPlayer)
        {
            panelImage.sprite = fbLocalPlayer;
        }

        // Without a FacebookController in the scene, Facebook mode falls back to the name in the
        // network record.
        if (fbMode && fbController != null)
        {
            if (isLocalPlayer)
            {
                nameText.text = fbController.GetCurrentUser().userName;
            }
            else
            {
                nameText.text = fbController.GetUserNameFromFacebookId(player.facebook_id);
            }
        }
        else
        {
            nameText.text = player.name;
        }

        scoreText.text = player.rank_score.ToString();

        rankIcon.sprite = rankedController.GetRankIcon(false, player.rank_score);
        // SetNativeSize gives the image the chosen sprite's own size, and the master icon below
        // gets the same treatment.
        rankIcon.SetNativeSize();

        if (fbMode)
        {
            masterText.text = Singleton<LanguageController>.instance.GetLocalizedString("FbRanking_Master");
            masterIcon.sprite = fbMasterIcon;
        }
        else
        {
            masterText.text = Singleton<LanguageController>.instance.GetLocalizedString("GlobalRanking_Master");
            masterIcon.sprite = globalMasterIcon;
        }

        masterIcon.SetNativeSize();
    }
}
