/*
 * Fills in one normal row of a ranking list. After finding its child widgets by name, it marks the
 * row as the local player's when the names match and picks the local or other background. It then
 * shows the given position, name, score and rank icon. The name comes from the Facebook controller
 * in Facebook mode when one exists, and otherwise from the network record. The head image is
 * loaded from Resources using the male or female shop image path of the player's helmet skin.
 */
using UnityEngine;

public class PlayerInRankingElement : MonoBehaviour
{
    [Header("Panel Sprites")]
    public Sprite otherPlayer;
    public Sprite localPlayer;

    private UnityEngine.UI.Image panelImage;
    private UnityEngine.UI.Text position;
    private UnityEngine.UI.Text nameText;
    private UnityEngine.UI.Text scoreText;
    private UnityEngine.UI.Image rankIcon;
    private UnityEngine.UI.Image headImage;

    private bool isLocalPlayer = false;

    private void DefineConnections()
    {
        panelImage = transform.FindDeepChild("PanelImage").GetComponent<UnityEngine.UI.Image>();
        position = transform.FindDeepChild("Position").GetComponent<UnityEngine.UI.Text>();
        nameText = transform.FindDeepChild("Name").GetComponent<UnityEngine.UI.Text>();
        scoreText = transform.FindDeepChild("Score").GetComponent<UnityEngine.UI.Text>();
        rankIcon = transform.FindDeepChild("RankIcon").GetComponent<UnityEngine.UI.Image>();
        headImage = transform.FindDeepChild("Head").GetComponent<UnityEngine.UI.Image>();
    }

    /// <summary>
    /// pos is the 1-based place shown as text, and both ranking controllers pass index plus one.
    /// </summary>
    public void InitializePanel(int pos, NetworkRanksRankingPlayer player, bool fbMode)
    {
        // The lookups run here rather than in Awake, so the row can be filled right after it is
        // instantiated.
        DefineConnections();

        var fbController = FindObjectOfType<FacebookController>();

        if (player.name == FindObjectOfType<UserPreferences>().playerData.playerName)
        {
            isLocalPlayer = true;
        }

        var rankedController = FindObjectOfType<RankedDataController>();

        if (isLocalPlayer)
        {
            panelImage.sprite = localPlayer;
        }
        else
        {
            panelImage.sprite = otherPlayer;
        }

        position.text = pos.ToString();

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

        // Unlike the best-player panel, this call passes true as the first argument.
        rankIcon.sprite = rankedController.GetRankIcon(true, player.rank_score);
        rankIcon.SetNativeSize();

        var imagePath = string.Empty;

        // Gender 0 uses the male image path, and every other value uses the female one.
        if (player.gender == 0)
        {
            imagePath = Singleton<SkinsManager>.instance.GetHelmetSkin(player.profile.head).shopImageMale;
        }
        else
        {
            imagePath = Singleton<SkinsManager>.instance.GetHelmetSkin(player.profile.head).shopImageFemale;
        }

        headImage.sprite = Resources.Load<Sprite>(imagePath);

    }
}
